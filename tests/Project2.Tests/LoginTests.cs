using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;
using Xunit;

namespace Project2.Tests
{
	// Account jobs (register, Facebook), and the connection watchdog, from the town the fixture enters.
	[Collection("Restart")]
	[TestCaseOrderer("Project2.Tests.RestartLast", "Project2.Tests")]
	public class LoginTests
	{
		readonly GameFixture m_Game;
		readonly List<string> m_Packets = new List<string>();
		string m_Setting;

		public LoginTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => { lock (m_Packets) m_Packets.Add(line); };
		}

		static bool Is(string packet, int pkid)
		{
			return packet.Contains("\"PKID\":" + pkid + ",") || packet.Contains("\"PKID\":" + pkid + "}");
		}

		bool Seen(string prefix, int pkid)
		{
			lock (m_Packets)
				return m_Packets.Exists(p => p.StartsWith(prefix) && Is(p, pkid));
		}

		// A request other than the watchdog's ping (its timer may fire during a test).
		bool AnySent()
		{
			lock (m_Packets)
				return m_Packets.Exists(p => p.Contains(" <- ") && !Is(p, 32));
		}

		static GUIMessageBox Box
		{
			get { return Singleton<GUIMessageBox>.instance; }
		}

		// Runs frames until the message box shows the text, and taps its OK.
		static void AssertBoxAndClose(string message)
		{
			Assert.False(string.IsNullOrEmpty(message));
			Assert.True(GameFixture.RunUntil(() => Box.gameObject.activeSelf, 5), "no message box");
			Assert.Equal(message, Box.m_MessageText.UnwrappedText);
			Player.Frame();   // a box made this frame takes taps from its Start on
			Box.m_OKButton.SimulateClick();
			Assert.False(Box.gameObject.activeSelf);
		}

		// Typing on a keyboard: the field's text, and its text-change callback (GUITextInput.ListenForKeyboardTextUpdate).
		static void KeyIn(GUITextInput input, string text)
		{
			GameFixture.Type(input, text);
			input.OnTextChange(input);
		}

		// A start with no account in the settings shows the login screen; the account and password typed there are
		// sent as typed, and the game logs in as that account.
		[Fact]
		public void RestartOnTheLoginScreenAndLogInAsTyped()
		{
			GUIAccountLogin login = RestartOnTheLoginScreen();
			try
			{
				KeyIn(login.m_AccountInput, "alice01");
				KeyIn(login.m_PasswordInput, "Sesame-42");
				GameFixture.Tap(login.m_LoginButton);

				Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered");
				// The login server gets the account and the MD5 of account and password.
				string password = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("alice01Sesame-42"))).ToLowerInvariant();
				lock (m_Packets)
					Assert.Contains(m_Packets, p => p.StartsWith("login <- ") && Is(p, 5) && p.Contains("\"Account\":\"alice01\"") && p.Contains("\"Password\":\"" + password + "\""));
				Assert.Equal("alice01", GameFixture.App.roleSystem.GetRoleData().baseRoleData.roleName);
			}
			finally
			{
				RestoreSetting();
			}
		}

		// The register form checks the e-mail and the passwords; a bad form sends nothing.
		[Fact]
		public void RegisterChecksTheForm()
		{
			GUILoginAccountRegister register = Singleton<GUILoginAccountRegister>.instance;
			register.Open();
			GameFixture.Run(0.1);
			foreach (UnityEngine.TextMesh label in new[] { register.m_TitleText, register.m_AccountText, register.m_PasswordText, register.m_CheckPasswordText })
				Assert.False(string.IsNullOrEmpty(label.text), label.name + " is blank");

			register.m_AccountInput.Text = "player1";
			register.m_PasswordInput.Text = "secret";
			register.m_PasswordCheckInput.Text = "secret";
			register.m_OKButton.SimulateClick();
			AssertBoxAndClose(GameDataDB.StrID(705));

			register.m_AccountInput.Text = "player1@example.com";
			register.m_PasswordCheckInput.Text = "secreT";
			register.m_OKButton.SimulateClick();
			AssertBoxAndClose(GameDataDB.StrID(706));
			GameFixture.Run(0.5);
			Assert.False(AnySent());
			register.Close();
		}

		// On the login screen, Register opens the form; a good form creates the account on the login server
		// (1, answered by 2) and logs it in (5) to the town.
		[Fact]
		public void RestartOnTheLoginScreenAndRegister()
		{
			GUIAccountLogin login = RestartOnTheLoginScreen();
			try
			{
				GameFixture.Tap(login.m_RegisterButton);
				GUILoginAccountRegister register = Singleton<GUILoginAccountRegister>.instance;
				Assert.True(register.gameObject.activeSelf);
				register.m_AccountInput.Text = "new@example.com";
				register.m_PasswordInput.Text = "secret";
				register.m_PasswordCheckInput.Text = "secret";
				GameFixture.Tap(register.m_OKButton);

				Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered");
				Assert.True(Seen("login <- ", 1));
				Assert.True(Seen("login -> ", 2));
				lock (m_Packets)
					Assert.Contains(m_Packets, p => p.StartsWith("login <- ") && Is(p, 5) && p.Contains("\"Account\":\"new@example.com\""));
				Assert.Equal("new@example.com", GameFixture.App.roleSystem.GetRoleData().baseRoleData.roleName);
			}
			finally
			{
				RestoreSetting();
			}
		}

		// On the login screen, Facebook sign-in is never logged in: the tap ends in the error box, nothing is sent.
		[Fact]
		public void RestartOnTheLoginScreenAndFacebookLoginFails()
		{
			GUIAccountLogin login = RestartOnTheLoginScreen();
			try
			{
				GameFixture.Tap(login.m_FBLoginButton);
				AssertBoxAndClose(string.Format(GameDataDB.StrID(809), GameDataDB.StrID(801)));
				Assert.False(GameFixture.App.FacebookSys.IsLoggedIn());
				Assert.False(Seen("login <- ", 5));
			}
			finally
			{
				RestoreSetting();
			}

			// Back to the town by the instant login.
			GameFixture.Tap(login.m_InstantLoginButton);
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered");
		}

		// A "no progress for this Facebook ID" answer to a retrieve shows its box and keeps the account; a found
		// role is offered in the retrieve prompt.
		[Fact]
		public void FacebookRetrieveFailsWithABox()
		{
			S_TempRoleData temp = GameFixture.App.roleSystem.GetRoleData().tempRoleData;
			string before = temp.retrievedAccountName;
			m_Game.Server.Push(new JSONPG_StoC_RetrieveAccountResult { emResult = ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_RetrieveFail, strAccountName = "other", strRoleName = "" });
			AssertBoxAndClose(GameDataDB.StrID(1824));
			Assert.Equal(before, temp.retrievedAccountName);

			// A found role is offered in the retrieve prompt, by name and castle level; Cancel keeps this role.
			GUIOKCancelBox ask = Singleton<GUIOKCancelBox>.instance;
			GameFixture.Push(new JSONPG_StoC_RetrieveAccountResult { emResult = ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_Success, strAccountName = "other", strRoleName = "Keeper", iCastleLv = 3 });
			Assert.True(GameFixture.RunUntil(() => ask.m_MessageText.UnwrappedText.Contains("Keeper"), 5), "no retrieve prompt");
			Assert.True(ask.gameObject.activeSelf);
			Assert.False(string.IsNullOrEmpty(ask.m_TitleText.text));
			Assert.Equal(string.Format(GameDataDB.StrID(1825), "Keeper", "3"), ask.m_MessageText.UnwrappedText);
			Player.Frame();
			GameFixture.Tap(ask.m_CancelButton);
			Assert.False(ask.gameObject.activeSelf);
			Assert.Equal("player1", GameFixture.App.roleSystem.GetRoleData().baseRoleData.roleName);
		}

		// The game restarted (the watchdog's disconnect, then OK on its box) with no account in Setting, which
		// leaves the login screen open.
		GUIAccountLogin RestartOnTheLoginScreen()
		{
			m_Setting = File.ReadAllText(SettingPath);
			File.WriteAllText(SettingPath, m_Setting.Replace("<ID>player1</ID>", "<ID></ID>"));
			Project2App before = GameFixture.App;
			GUIPingCheck.instance.Invoke("DisConnect", 0f);
			Assert.True(GameFixture.RunUntil(() => before.GetCurrentGameState() is DisconnectState, 10));
			Assert.True(GameFixture.RunUntil(() => Box.gameObject.activeSelf, 5));
			Player.Frame();
			Box.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => GameFixture.App != before && GameFixture.App.GetCurrentGameState() is LoginState && GUIAccountLogin.instance.gameObject.activeSelf, 60), "the login screen did not open");
			return GUIAccountLogin.instance;
		}

		static string SettingPath
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("PROJECT2_DATA"), "Resources", "Setting.txt"); }
		}

		void RestoreSetting()
		{
			File.WriteAllText(SettingPath, m_Setting);
		}

		// The ping (32) is answered (33) and the watchdog stands down; a server ping with a code gets the code back.
		[Fact]
		public void PingIsAnsweredAndTheWatchdogStandsDown()
		{
			GUIPingCheck ping = GUIPingCheck.instance;
			ping.Invoke("PingServer", 0f);   // what its 20 s timer runs
			Player.Frame();
			Assert.True(ping.IsInvoking("DisConnect"));
			Assert.True(GameFixture.RunUntil(() => !ping.IsInvoking("DisConnect") && !ping.IsInvoking("ShowMessage"), 5));
			Assert.True(Seen("game <- ", 32));
			Assert.True(Seen("game -> ", 33));

			m_Game.Server.Push(new JSONPG_StoC_Ping { AuthCode = "" });
			m_Game.Server.Push(new JSONPG_StoC_Ping { AuthCode = "code7" });
			Assert.True(GameFixture.RunUntil(() => Seen("game <- ", 31), 5));
			lock (m_Packets)
				Assert.Single(m_Packets.FindAll(p => p.StartsWith("game <- ") && Is(p, 31)));
			lock (m_Packets)
				Assert.Contains(m_Packets, p => p.StartsWith("game <- ") && p.Contains("\"AuthCode\":\"code7\""));
			Assert.True(GameFixture.App.serverSevice.IsConnectToGameServer());
		}

		// A ping left unanswered drops the connection: the disconnect box, and its OK restarts the game,
		// which logs in again and comes back to the town.
		[Fact]
		public void LostConnectionShowsTheBoxAndRestartReturnsToTheTown()
		{
			Project2App before = GameFixture.App;
			GUIPingCheck.instance.Invoke("DisConnect", 0f);   // what the watchdog runs 20 s after an unanswered ping
			Assert.True(GameFixture.RunUntil(() => before.GetCurrentGameState() is DisconnectState, 10));
			Assert.True(GameFixture.RunUntil(() => Box.gameObject.activeSelf, 5));
			Assert.Equal(GameDataDB.StrID(53), Box.m_MessageText.UnwrappedText);
			Assert.False(Seen("login <- ", 5));

			Player.Frame();
			Box.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => GameFixture.App != before && GameFixture.App != null && GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered again");
			Assert.True(Seen("login <- ", 5));
			Assert.True(Seen("game -> ", 199));
			Assert.True(GameFixture.App.serverSevice.IsConnectToGameServer());
			Assert.Equal("player1", GameFixture.App.roleSystem.GetRoleData().baseRoleData.roleName);
		}
	}
}
