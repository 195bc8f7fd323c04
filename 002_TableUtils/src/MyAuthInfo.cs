/*
 * Keeps the signed-in account's login data in two places: PlayerPrefs keys that outlast a restart,
 * and static properties that hold the current session. SetAuthResult fills both from a server JSON
 * reply and then raises AuthSucceededHandler. GetAuthInfo reads the stored keys back,
 * SetAccountType rewrites only the stored and current account type, and DeleteAuthInfo removes the
 * stored keys and raises AuthDeletedHandler. The "Provider" key acts as the index: every other key
 * is named "<provider>^Field", so it must be read before the rest.
 */
using UnityEngine;
using System;
using SimpleJSON;
using BestHTTP;

public class MyAuthInfo : MonoBehaviourSingleton<MyAuthInfo>
{
	public delegate void ChangePropertyHandler();
	public static event ChangePropertyHandler AuthSucceededHandler;
	public static event ChangePropertyHandler AuthDeletedHandler;

		public static MyEnum.ProviderType Provider { get; private set; }

	public static MyEnum.AccountType AccountType { get; private set; }
	public static string AccountId { get; private set; }
	public static string UniqueId
	{
		get
		{
			// Joins the provider's enum name and AccountId with no separator between them.
			return Provider + AccountId;
		}
	}
	public static string At { get; private set; }
	public static string Code { get; private set; }
	public static string WorldId { get; set; }

	protected override bool DontDestroy { get { return true; } }

	protected override void Awake()
	{
		base.Awake();
	}

	public static bool IsStoveAccountType()
	{
		if (AccountType == MyEnum.AccountType.Stove ||
			AccountType == MyEnum.AccountType.StoveFacebook ||
			AccountType == MyEnum.AccountType.StoveGooglePlus ||
			AccountType == MyEnum.AccountType.StoveGuest ||
			AccountType == MyEnum.AccountType.StoveUnknown)
		{
			return true;
		}
		return false;
	}

	public static string GetAuthInfo_Account()
	{
		string providerString = PlayerPrefs.GetString("Provider");
		if (string.IsNullOrEmpty(providerString))
		{
			return string.Empty;
		}

		// An empty result means either no provider is stored or no account was saved under it.
		string account = PlayerPrefs.GetString(providerString + "^Account");
		return account;
	}

	public static string GetAuthInfo_Provider()
	{
		return PlayerPrefs.GetString("Provider", string.Empty);
	}

	public static bool GetAuthInfo(out MyEnum.ProviderType provider, out string account, out string password, out MyEnum.AccountType accountType, out MyEnum.WorldType worldType)
	{
		provider = MyEnum.ProviderType.None;
		account = string.Empty;
		password = string.Empty;
		accountType = MyEnum.AccountType.None;
		// Korean is the result when nothing is stored, and it is also passed as the fallback below
		// when the WorldType key is missing.
		worldType = MyEnum.WorldType.Korean;

		string providerString = PlayerPrefs.GetString("Provider");
		if (string.IsNullOrEmpty(providerString))
		{
			return false;
		}

		// Enum.Parse throws if the stored string is not a ProviderType member name.
		provider = (MyEnum.ProviderType)Enum.Parse(typeof(MyEnum.ProviderType), providerString);
		account = PlayerPrefs.GetString(providerString + "^Account");
		password = PlayerPrefs.GetString(providerString + "^Password");
		// A missing key gives 0, which is then cast to AccountType.
		accountType = (MyEnum.AccountType)PlayerPrefs.GetInt(providerString + "^AccountType");
		worldType = (MyEnum.WorldType)PlayerPrefs.GetInt(providerString + "^WorldType", (int)worldType);
		return true;
	}

	public static void DeleteAuthInfo()
	{
		Debug.Log("DeleteAuthInfo!!!");
		// Read before "Provider" is deleted, because the other key names are built from this
		// value.
		string providerString = PlayerPrefs.GetString("Provider");
		PlayerPrefs.DeleteKey("Provider");
		PlayerPrefs.DeleteKey(providerString + "^AccountType");
		PlayerPrefs.DeleteKey(providerString + "^Account");
		PlayerPrefs.DeleteKey(providerString + "^Password");
		PlayerPrefs.DeleteKey(providerString + "^WorldType");
		if (AuthDeletedHandler != null)
		{
			AuthDeletedHandler();
		}
	}

	public static bool SetAccountType(MyEnum.AccountType accountType)
	{
		MyEnum.ProviderType provider;
		string account;
		string password;
		MyEnum.AccountType currAccountType;
		MyEnum.WorldType worldType;
		if (!MyAuthInfo.GetAuthInfo(out provider, out account, out password, out currAccountType, out worldType))
		{
			return false;
		}
		// provider.ToString() gives the same name that was parsed from the stored "Provider" key.
		PlayerPrefs.SetInt(provider.ToString() + "^AccountType", (int)accountType);
		MyAuthInfo.AccountType = accountType;
		return true;
	}

	public static void SetAuthResult(JSONNode jData, MyEnum.AccountType accountType, string account, string password, MyEnum.WorldType worldType)
	{
		Developer.Log(TFC_LOG.INFO, () =>
		{
			return "SetAuthResult : " + jData["Provider"].Value + ", " + accountType.ToString() + ", " + account;
		});
		PlayerPrefs.SetString("Provider", jData["Provider"].Value);
		PlayerPrefs.SetString(jData["Provider"].Value + "^Account", account);
		// The password is removed rather than stored, so GetAuthInfo later returns an empty
		// password.
		PlayerPrefs.DeleteKey(jData["Provider"].Value + "^Password");
		PlayerPrefs.SetInt(jData["Provider"].Value + "^AccountType", (int)accountType);
		PlayerPrefs.SetInt(jData["Provider"].Value + "^WorldType", (int)worldType);

		// If Enum.Parse throws here, PlayerPrefs are already written but the statics are unchanged
		// and no event is raised.
		MyAuthInfo.Provider = (MyEnum.ProviderType)Enum.Parse(typeof(MyEnum.ProviderType), jData["Provider"].Value);
		MyAuthInfo.AccountType = accountType;
		MyAuthInfo.AccountId = jData["AccountId"].Value;
		MyAuthInfo.At = jData["At"].Value;
		MyAuthInfo.Code = jData["Code"].Value;
		if (AuthSucceededHandler != null)
		{
			AuthSucceededHandler();
		}
	}
}
