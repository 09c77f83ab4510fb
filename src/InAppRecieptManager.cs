using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// The player's store receipts against the game server: the products the server has verified for the player (what
// unlocks cars, decals, garages), verification of newly bought receipts, the consumables it counts (NOS, smoke,
// effects, subscription, arena) and the session tokens that online play needs.
// Receipt status: 0 not yet verified, 1 verified, 2 refused by the server, 3 given by the server (a gift to claim).
public class InAppRecieptManager : MonoBehaviour
{
	public delegate void ListOfProductsCompleted();
	public delegate void VerficationCompleted();

	public static bool IsInAppVerificationEnabled = true;

	const string PurchasedKey = "InAppPurchasedReciepts";
	const string VerifiedKey = "InAppVerifiedReciepts";

	static ListOfProductsCompleted listOfProductsCompleted;
	static VerficationCompleted verficationCompleted;
	static InAppRecieptManager instance;

	public static InAppRecieptManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<InAppRecieptManager>();
				if (instance == null)
				{
					GameObject go = new GameObject("InAppRecieptManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<InAppRecieptManager>();
				}
			}
			return instance;
		}
	}

	void OnDestroy() { if (instance == this) instance = null; }

	public static void setListOfProductsCompletedDelegate(ListOfProductsCompleted d) { listOfProductsCompleted = d; }
	public static void setVerficationCompletedDelegate(VerficationCompleted d) { verficationCompleted = d; }

	static WWWForm Form()
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		return form;
	}

	static T Parse<T>(WWW www) where T : class
	{
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("InAppRecieptManager: " + www.error);
			return null;
		}
		try { return JsonMapper.ToObject<T>(www.text); }
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	// The server's list of this player's products replaces the verified list kept here.
	public IEnumerator GetListOfCars()
	{
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_products.jsp", Form());
		yield return www;
		VerificationReply reply = Parse<VerificationReply>(www);
		if (reply != null && string.IsNullOrEmpty(reply.Error)) SaveVerified(reply.Products);
		else if (reply != null) Debug.LogError("get_products: " + reply.Error);
		if (listOfProductsCompleted != null) listOfProductsCompleted();
	}

	// Sends the receipts not yet verified; the server answers with every product of the player and its status.
	public IEnumerator VerifyRecieptsToServer()
	{
		InAppReciepts purchased = GetPurchasedReciepts();
		List<InAppReciept> pending = purchased.Reciepts.FindAll(r => r.Status == 0);
		WWWForm form = Form();
		form.AddField("reciepts", JsonMapper.ToJson(pending));
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "verify_reciepts.jsp", form);
		yield return www;
		VerificationReply reply = Parse<VerificationReply>(www);
		if (reply != null && string.IsNullOrEmpty(reply.Error) && reply.Products != null)
		{
			foreach (InAppReciept mine in pending)
			{
				InAppReciept answer = reply.Products.Find(p => p.Reciept == mine.Reciept && Same(p.ProductID, mine.ProductID));
				if (answer == null) continue;
				mine.Status = answer.Status;
				mine.Message = answer.Message;
			}
			SavePurchasedReciepts(purchased);
			SaveVerified(reply.Products);
		}
		else if (reply != null) Debug.LogError("verify_reciepts: " + reply.Error);
		if (verficationCompleted != null) verficationCompleted();
	}

	// NOS, smoke and effects bought or won, subscription, arena and club, as the server counts them. Whether the server
	// answered at all is kept as IsServerOn: no purchase starts while it is off.
	public IEnumerator GetConsumable()
	{
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_consumable.jsp", Form());
		yield return www;
		EncryptedPlayerPrefs.SetString("IsServerOn", string.IsNullOrEmpty(www.error) ? "true" : "false");
		ConsumableReturn c = Parse<ConsumableReturn>(www);
		if (c == null) yield break;
		if (!string.IsNullOrEmpty(c.Error))
		{
			Debug.LogError("get_consumable: " + c.Error);
			yield break;
		}
		PlayerPrefsWrapper.SetInt("NOS", c.Nos);
		PlayerPrefsWrapper.SetInt("SMOKE", c.Smoke);
		PlayerPrefsWrapper.SetInt("EFFECT", c.Effect);
		PlayerPrefsWrapper.SetInt("DriftClub", c.DriftClub);
		PlayerPrefsWrapper.SetString("RemoveAds", c.EnableAds ? "false" : "true");
		ToggleUnlockButton.Subscribed = c.subcription;
		ToggleUnlockButton.SoccerArena = c.SoccerArena > 0;
		PlayerPrefsWrapper.Save();
		foreach (BuyNos b in BuyNos.all.ToArray()) b.UpdateLabel();
		foreach (BuySmoke b in FindObjectsOfType<BuySmoke>()) b.UpdateLabel();
		foreach (BuyEffect b in FindObjectsOfType<BuyEffect>()) b.UpdateLabel();
	}

	// Asks for a session token for online play; the reply (or the error) goes to receiver's method as a TokenReply.
	public static void GiveMeToken(GameObject receiver, string method, string car)
	{
		Instance.StartCoroutine(Instance.Token(receiver, method, car));
	}

	IEnumerator Token(GameObject receiver, string method, string car)
	{
		WWWForm form = Form();
		form.AddField("car", car ?? string.Empty);
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_token.jsp", form);
		yield return www;
		TokenReply reply = Parse<TokenReply>(www);
		if (reply == null) reply = new TokenReply { Error = string.IsNullOrEmpty(www.error) ? "bad token reply" : www.error };
		if (receiver != null) receiver.SendMessage(method, reply, SendMessageOptions.DontRequireReceiver);
	}

	public InAppReciepts GetPurchasedReciepts()
	{
		InAppReciepts r = Load(PurchasedKey);
		if (r == null) r = new InAppReciepts();
		if (r.Reciepts == null) r.Reciepts = new List<InAppReciept>();
		return r;
	}

	public void SavePurchasedReciepts(InAppReciepts reciepts)
	{
		PlayerPrefsWrapper.SetString(PurchasedKey, JsonMapper.ToJson(reciepts));
		PlayerPrefsWrapper.Save();
	}

	// Null until the server has answered once.
	public InAppReciepts GetVerifiedReciepts()
	{
		InAppReciepts r = Load(VerifiedKey);
		if (r != null && r.Reciepts == null) r.Reciepts = new List<InAppReciept>();
		return r;
	}

	public InAppReciept GetPurchasedItemByKey(string key)
	{
		InAppReciepts verified = GetVerifiedReciepts();
		InAppReciept item = verified == null ? null : verified.Reciepts.Find(x => Same(x.ProductID, key));
		return item ?? GetPurchasedReciepts().Reciepts.Find(x => Same(x.ProductID, key));
	}

	void SaveVerified(List<InAppReciept> products)
	{
		InAppReciepts verified = new InAppReciepts { Reciepts = new List<InAppReciept>() };
		if (products != null) verified.Reciepts.AddRange(products.FindAll(p => p.Status == 1 || p.Status == 3));
		PlayerPrefsWrapper.SetString(VerifiedKey, JsonMapper.ToJson(verified));
		PlayerPrefsWrapper.Save();
	}

	static InAppReciepts Load(string key)
	{
		string json = PlayerPrefsWrapper.GetString(key, string.Empty);
		if (json.Length == 0) return null;
		try { return JsonMapper.ToObject<InAppReciepts>(json); }
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
}
