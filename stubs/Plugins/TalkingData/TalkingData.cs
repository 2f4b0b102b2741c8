// Stand-in for the TalkingData Game Analytics SDK: every call is accepted and dropped.
using System.Collections.Generic;

public enum AccountType
{
	ANONYMOUS,
	TYPE1
}

public static class TalkingDataGA
{
	public static void OnStart(string appId, string channelId)
	{
	}

	public static void OnEnd()
	{
	}

	public static void OnEvent(string actionId, Dictionary<string, object> parameters)
	{
	}
}

public class TDGAAccount
{
	/// <summary>
	/// Unlike the TalkingData SDK, which registers the account with its analytics service, this
	/// stub keeps no account: each call returns a new object whose setters store nothing.
	/// </summary>
	public static TDGAAccount SetAccount(string accountId)
	{
		return new TDGAAccount();
	}

	public void SetAccountType(AccountType type)
	{
	}

	public void SetAccountName(string accountName)
	{
	}

	public void SetGameServer(string gameServer)
	{
	}

	public void SetLevel(int level)
	{
	}
}

public static class TDGAMission
{
	public static void OnBegin(string missionId)
	{
	}

	public static void OnCompleted(string missionId)
	{
	}

	public static void OnFailed(string missionId, string cause)
	{
	}
}

public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
		double virtualCurrencyAmount, string paymentType)
	{
	}

	public static void OnChargeSuccess(string orderId)
	{
	}

	public static void OnReward(double virtualCurrencyAmount, string reason)
	{
	}
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
	{
	}

	public static void OnUse(string item, int itemNumber)
	{
	}
}
