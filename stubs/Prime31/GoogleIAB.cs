// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager's events,
// GooglePurchase, GoogleSkuInfo, GoogleIABEventListener). Billing is not rebuilt and takes no
// money: the store holds this app's product listing (Listing) and the purchases owned and not yet
// consumed, answers each call at once through GoogleIABManager's events, and every purchase fails
// as unpaid. Only a test's own call (GoogleIAB.Pay, not reachable from the game or the player)
// makes the next purchase of one product go through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string description;
        public string price;
    }

    public class GooglePurchase
    {
        public string productId;
        public string orderId;
        public string purchaseToken;
        public string originalJson;
        public string signature;
    }

    /// <summary>On the object that takes the store's answers; the answers themselves come through GoogleIABManager's events.</summary>
    public class GoogleIABEventListener : MonoBehaviour
    {
    }

    /// <summary>The store's answers. A listener on a destroyed object is not called.</summary>
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        static void Raise(Delegate handler, params object[] args)
        {
            if (handler == null)
                return;
            foreach (var listener in handler.GetInvocationList())
                if (!(listener.Target is UnityEngine.Object) || (UnityEngine.Object)listener.Target != null)
                    listener.DynamicInvoke(args);
        }

        internal static void BillingSupported() { Raise(billingSupportedEvent); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Raise(queryInventorySucceededEvent, purchases, skus); }
        internal static void QueryInventoryFailed(string error) { Console.WriteLine("[store] " + error); Raise(queryInventoryFailedEvent, error); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { Raise(purchaseSucceededEvent, purchase); }
        internal static void PurchaseFailed(string error, int response) { Console.WriteLine("[store] " + error); Raise(purchaseFailedEvent, error, response); }
        internal static void ConsumeSucceeded(GooglePurchase purchase) { Raise(consumePurchaseSucceededEvent, purchase); }
        internal static void ConsumeFailed(string error) { Console.WriteLine("[store] " + error); Raise(consumePurchaseFailedEvent, error); }
    }

    public static class GoogleIAB
    {
        // Google Play's response codes for a failed purchase
        const int ResultItemUnavailable = 4, ResultError = 6, ResultItemAlreadyOwned = 7;

        /// <summary>This app's products as the store lists them.</summary>
        public static readonly List<GoogleSkuInfo> Listing = new List<GoogleSkuInfo>
        {
            new GoogleSkuInfo { productId = "jewel_1200", title = "ジュエル1200個 (クイズRPG)", description = "ジュエル1200個", price = "¥1,200" },
            new GoogleSkuInfo { productId = "jewel_120", title = "ジュエル120個 (クイズRPG)", description = "ジュエル120個", price = "¥120" },
            new GoogleSkuInfo { productId = "jewel_600", title = "ジュエル600個 (クイズRPG)", description = "ジュエル600個", price = "¥600" },
        };

        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
        static readonly HashSet<string> paid = new HashSet<string>();
        static bool bound;
        static int orders;

        /// <summary>A test's own call: the buyer pays for the next purchase of this product.</summary>
        internal static void Pay(string productId) { paid.Add(productId); }

        /// <summary>Forgets what was bought, as a fresh device.</summary>
        internal static void Reset() { owned.Clear(); paid.Clear(); bound = false; }

        public static void init(string publicKey)
        {
            bound = true;
            GoogleIABManager.BillingSupported();
        }

        public static void setAutoVerifySignatures(bool shouldVerify) { }

        public static void enableLogging(bool shouldEnable) { }

        public static void unbindService() { bound = false; }

        /// <summary>The listed products among those asked, and the purchases of them not yet consumed.</summary>
        public static void queryInventory(string[] skus)
        {
            if (!bound)
            {
                GoogleIABManager.QueryInventoryFailed("billing service is not set up");
                return;
            }
            GoogleIABManager.QueryInventorySucceeded(owned.Where(p => skus.Contains(p.productId)).ToList(), Listing.Where(s => skus.Contains(s.productId)).ToList());
        }

        public static void purchaseProduct(string sku)
        {
            if (!Listing.Any(s => s.productId == sku))
                GoogleIABManager.PurchaseFailed("item unavailable: " + sku, ResultItemUnavailable);
            else if (owned.Any(p => p.productId == sku))
                GoogleIABManager.PurchaseFailed("item already owned: " + sku, ResultItemAlreadyOwned);
            else if (!paid.Remove(sku))
                GoogleIABManager.PurchaseFailed("not paid: " + sku, ResultError);
            else
            {
                var order = "GPA." + (++orders).ToString("D4");
                var purchase = new GooglePurchase { productId = sku, orderId = order, purchaseToken = "token." + order, originalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\"}", signature = "" };
                owned.Add(purchase);
                GoogleIABManager.PurchaseSucceeded(purchase);
            }
        }

        public static void consumeProduct(string sku)
        {
            var purchase = owned.FirstOrDefault(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.ConsumeFailed("item not owned: " + sku);
                return;
            }
            owned.Remove(purchase);
            GoogleIABManager.ConsumeSucceeded(purchase);
        }

        public static void consumeProducts(string[] skus)
        {
            foreach (var sku in skus)
                consumeProduct(sku);
        }
    }
}
