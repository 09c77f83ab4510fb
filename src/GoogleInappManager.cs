/*
 * Connects the game to Google Play billing through the Prime31 plugin and keeps a copy of the
 * store's products and owned purchases. Awake starts billing and, one second later, queries
 * inventory for every identifier from InAppProducts. The first successful query fills _products
 * and _purchases and hands control to a ToggleUnlockButton to restore owned items, and
 * IH_purchaseProduct can only buy after that. The billing callbacks are subscribed only while the
 * object is enabled, and they mostly close the progress dialog and record the outcome in
 * debugLabel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class GoogleInAppManager : MonoBehaviourGUI
{
	[NonSerialized]
	public ToggleUnlockButton toggleUnlock;
	/// <summary>
	/// Set in Awake, so it is null until this component has awoken, and a second instance would
	/// overwrite it.
	/// </summary>
	public static GoogleInAppManager Instance = null;
	void Awake()
	{
		Debug.Log("GoogleInAppManager Awake 1");
		Instance = this;
		// Billing is initialised here, and the inventory query that depends on it is sent later by
		// a delayed call.
		GoogleIAB.init( ConfigFile.androidKey );
		List<String> temp_list = new List<String>(InAppProducts.ProductIdentifiers);
		productIdentifiers = temp_list.ToArray();
		// For this one bundle identifier every store id gets a "dws_" prefix, so "tls_nos_25" is
		// queried as "dws_tls_nos_25".
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
		{
			for (int i=0; i<productIdentifiers.Length; i++)
			{
				productIdentifiers[i] = "dws_" + productIdentifiers[i];
			}
		}
		// Invoke finds the method by its name string, so renaming IH_requestProductData would stop
		// this call without a compile error.
		Invoke("IH_requestProductData",1.0f);
		Debug.Log("GoogleInAppManager Awake 2");
	}

	// Use this for initialization
	void Start () 
	{

	}

	public void IH_requestProductData()
	{
		GoogleIAB.queryInventory( productIdentifiers );
	}

	/// <summary>
	/// Works only after the first successful inventory query. pID is compared exactly and
	/// case-sensitively with each stored productId. With no products loaded, or with no match, it
	/// shows a debug message on screen instead of buying.
	/// </summary>
	public void IH_purchaseProduct(string pID)
	{
		if(_products != null && _products.Count > 0 )
		{
			GoogleSkuInfo theProduct = null;
			foreach(GoogleSkuInfo product in _products)
			{
				if(product.productId == pID)
				{
					theProduct = product;
					break;
				}
			}

			if(theProduct!=null)
			{
				Debug.Log("preparing to purchase product: " + theProduct.productId);
				debugLabel = "preparing to purchase product: " + theProduct.productId;
				// The user id from ConfigFile is sent along with the purchase request.
				GoogleIAB.purchaseProduct( theProduct.productId , ConfigFile.UserId);
			}
			else
			{
				Debug.Log("product not found: " + pID);
				debugLabel = "product not found: " + pID;
				GuiManager.DestroyOkMessage();
				GuiManager.ShowGoogleInAppDebugLabel(this.gameObject,debugLabel);
			}
		}
		else
		{
			Debug.Log("No products to purchase.");
			debugLabel = "No products to purchase";
			GuiManager.DestroyOkMessage();
			GuiManager.ShowGoogleInAppDebugLabel(this.gameObject,debugLabel);
		}
	}

	/// <summary>
	/// Every handler added here is removed in OnDisable. Both lists must stay in step, or a
	/// re-enabled object would receive a callback twice.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impportant events to handle responses and update the UI accordingly
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}


	void billingSupportedEvent()
	{
		GuiManager.DestroyLastProgress();
		Debug.Log("billingSupportedEvent");
		debugLabel = "billingSupportedEvent";
	}


	void billingNotSupportedEvent( string error )
	{
		GuiManager.DestroyLastProgress();
		Debug.Log("billingNotSupportedEvent: " + error);
		debugLabel = "billingNotSupportedEvent: " + error;
	}


	/// <summary>
	/// Only the first successful query is processed, and later successes return early and leave the
	/// cached lists unchanged. The skus and purchases are copied into fresh lists. Then a
	/// ToggleUnlockButton restores owned items: the static Instance when it exists, or else one
	/// found in the scene and cached in toggleUnlock.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		if(querySucceed==true)
		{
			Debug.Log("queryInventorySucceededEvent already done");
			return;
		}
	
		querySucceed=true;
		GuiManager.DestroyLastProgress();
		Debug.Log("queryInventorySucceededEvent ");
		_products = new List<GoogleSkuInfo>();
		foreach( GoogleSkuInfo productModel in skus )
		{
			_products.Add(productModel);
			Debug.Log("theProduct "+productModel);
		}
		
		_purchases = new List<GooglePurchase>();
		foreach( GooglePurchase purchaseModel in purchases )
		{
			_purchases.Add(purchaseModel);
			Debug.Log("thePurchase "+purchaseModel);
		}
		
		debugLabel = "queryInventorySucceededEvent: " + _products.Count;
		if(ToggleUnlockButton.Instance != null)
		{
			ToggleUnlockButton.Instance.RestoreAnroidInAPs();
		}
		else
		{
			if(toggleUnlock==null)
			{
				toggleUnlock = (ToggleUnlockButton)GameObject.FindObjectOfType(typeof(ToggleUnlockButton));
			}
			if(toggleUnlock!=null)
				toggleUnlock.RestoreAnroidInAPs();
			else
				Debug.LogError("ToggleUnlock button not linked with AndroidInApp Object");
		}
		Debug.Log( debugLabel );
	}


	void queryInventoryFailedEvent( string error )
	{
		GuiManager.DestroyLastProgress();
		
		Debug.Log("queryInventoryFailedEvent: " + error);
		debugLabel = "queryInventoryFailedEvent: " + error;
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		GuiManager.DestroyLastProgress();
		debugLabel = "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature;
	}

	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		GuiManager.DestroyLastProgress();
	}

	/// <summary>
	/// Shows the store's error text to the player, and records it in debugLabel together with the
	/// response code.
	/// </summary>
	void purchaseFailedEvent( string error, int response )
	{
		GuiManager.DestroyLastProgress();
		debugLabel = "purchaseFailedEvent: " + error + " response : " + response;
		GuiManager.ShowPurchaseFailedError(this.gameObject , error);
	}

	/// <summary>
	/// Removes the cached purchase whose orderId matches the consumed one. An unknown orderId
	/// leaves _purchases as it is.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		GuiManager.DestroyLastProgress();
		debugLabel = "consumePurchaseSucceededEvent: " + purchase;
		GooglePurchase theRemovedProduct = null;
		foreach( GooglePurchase pModel in _purchases )
		{
			if( pModel.orderId == purchase.orderId )
			{
				theRemovedProduct = pModel;
				break;
			}
		}
		
		if(theRemovedProduct != null )
		{
			_purchases.Remove(theRemovedProduct);
		}
	}
	
	void consumePurchaseFailedEvent( string error )
	{
		GuiManager.DestroyLastProgress();
		Debug.Log("consumePurchaseFailedEvent: " + error);
		debugLabel = "consumePurchaseFailedEvent: " + error;
	}



	IEnumerator IH_LogTransaction(GooglePurchase p)
	{
		yield break;
	}
	

	string[] productIdentifiers;
	[NonSerialized]
	public List<GoogleSkuInfo> _products;
	[NonSerialized]
	public List<GooglePurchase> _purchases;
	string debugLabel;
	/// <summary>
	/// Guards queryInventorySucceededEvent so that the cached lists are built only once per
	/// component.
	/// </summary>
	bool querySucceed;
}
