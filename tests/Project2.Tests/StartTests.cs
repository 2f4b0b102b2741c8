using Xunit;

namespace Project2.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		readonly GameFixture m_Game;

		public StartTests(GameFixture game)
		{
			m_Game = game;
		}

		// Boot, log in through the login and game servers, role sync, the town entered.
		[Fact]
		public void StartsLogsInAndEntersTheTown()
		{
			Project2App app = GameFixture.App;
			Assert.True(app.InitializeOK);
			Assert.IsType<MainState>(app.GetCurrentGameState());
			Assert.NotNull(app.mapManager);
			Assert.NotNull(GameDataDB.UnitDB.GetData(1050001));
		}
	}
}
