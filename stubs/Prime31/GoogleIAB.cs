// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// nothing is paid; a purchase fails unless a test has marked that product paid with GoogleIAB.MarkPaidForTest.
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// Only productId is kept; the plugin's SKU info also carries title, price and description.
	/// </summary>
	public class GoogleSkuInfo
	{
		public string productId { get; private set; }

		public GoogleSkuInfo(string productId) { this.productId = productId; }

		public override string ToString() { return "<GoogleSkuInfo> productId: " + productId; }
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string productId { get; private set; }
		public string orderId { get; private set; }
		public string originalJson { get; private set; }
		public GooglePurchaseState purchaseState { get; private set; }

		public GooglePurchase(string productId, string orderId)
		{
			this.productId = productId;
			this.orderId = orderId;
			purchaseState = GooglePurchaseState.Purchased;
			originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}";
		}

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseState: " + purchaseState;
		}
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }

		internal static void InventoryQueried(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
		}

		internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
	}

	public static class GoogleIAB
	{
		static readonly Dictionary<string, GooglePurchase> paid = new Dictionary<string, GooglePurchase>();
		static int orders;

		public static void MarkPaidForTest(string sku)
		{
			if (!paid.ContainsKey(sku)) paid[sku] = new GooglePurchase(sku, "test-order-" + (++orders));
		}

		public static void ResetForTest() { paid.Clear(); }

		/// <summary>
		/// publicKey is ignored and billingSupportedEvent fires at once, inside this call, where
		/// the plugin asks Google Play and answers later.
		/// </summary>
		public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> purchases = new List<GooglePurchase>();
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				infos.Add(new GoogleSkuInfo(sku));
				GooglePurchase p;
				if (paid.TryGetValue(sku, out p)) purchases.Add(p);
			}
			GoogleIABManager.InventoryQueried(purchases, infos);
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			GooglePurchase p;
			// developerPayload is ignored and no purchase flow opens: an unmarked SKU fails at
			// once, and purchaseCompleteAwaitingVerificationEvent is never raised.
			if (paid.TryGetValue(sku, out p)) GoogleIABManager.PurchaseSucceeded(p);
			else GoogleIABManager.PurchaseFailed("purchase refused: " + sku + " is not paid", 1);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase p;
			if (paid.TryGetValue(sku, out p))
			{
				paid.Remove(sku);
				GoogleIABManager.ConsumeSucceeded(p);
			}
			else GoogleIABManager.ConsumeFailed("nothing to consume: " + sku + " is not owned");
		}
	}
}
