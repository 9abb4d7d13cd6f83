/*
 * Wraps Prime31's Google Play in-app billing in a Unity component: Awake attaches the plugin's
 * event listener, Initialize starts billing with signature auto-verification, and the remaining
 * methods query inventory, start purchases, consume items and unbind the service. The public
 * virtual hooks are empty here, for subclasses to fill. State is shared through fields: Purchase
 * records the product and sets isOpenMarket, each consume call sets isClearData to tell a single
 * consume from a batch, and ConsumeUnusedProducts reads unusedPurchaseData, which the inventory
 * query resets first.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

namespace Payment
{
    public class PaymentBase : MonoBehaviour
    {
        protected string curProductId;
        protected bool isClearData = false;

        protected List<ProductData> baseProducts;
        public bool isOpenMarket;


        private readonly string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        public List<GooglePurchase> unusedPurchaseData = new List<GooglePurchase>();

        protected virtual void Awake()
        {
            // The listener is added on this same GameObject so the plugin's callbacks have a
            // receiver for as long as this component lives.
            gameObject.AddComponent<Prime31.GoogleIABEventListener>();
        }

        protected virtual void Initialize()
        {
            Debug.LogWarning("***** PaymentBase.Initialise()");
            GoogleIAB.init(publicKey);
            // Auto-verification checks purchases against the key passed to init just above, so
            // init has to come first.
            GoogleIAB.setAutoVerifySignatures(true);
            GoogleIAB.enableLogging(false);
        }

        public virtual void Success()
        {
        }

        public virtual void RequestProductData()
        {
        }

        public virtual void UpdateProductList()
        {
        }

        public virtual void Error(PaymentManager.ErrorType error)
        {
        }

        protected void RequestProductData(List<string> productIds)
        {
            Debug.LogWarning("------------ RequestProductData Start  PaymentBase92");
            foreach (var item in productIds)
                Debug.Log(item);

            // A new list replaces the old one rather than clearing it, so anything still holding
            // the previous list keeps its old entries.
            unusedPurchaseData = new List<GooglePurchase>();
            GoogleIAB.queryInventory(productIds.ToArray());
        }

        public virtual void Purchase(string productId, string price)
        {
            // Stored because purchaseProduct returns nothing; whichever code handles the result
            // later needs to know which product was bought.
            curProductId = productId;
            isOpenMarket = true;
            GoogleIAB.purchaseProduct(productId);
        }

        public virtual void SendReceiptData()
        {
        }

        //before this... request product and get unusedPurchaseData
        public void ConsumeUnusedProducts()
        {
            Debug.Log("------- ConsumeUnusedProducts unusedPurchaseData.Count = " + unusedPurchaseData.Count);
            isClearData = false;
            // With no unused purchases this list stays empty, and ConsumeProducts is still called
            // with an empty array.
            List<string> ids = new List<string>();

            foreach (var item in unusedPurchaseData)
            {
                Debug.LogWarning("*** Unused Product ID = " + item.productId);
                ids.Add(item.productId);
            }
            Debug.Log("------- PaymentBase141 ConsumeUnusedProducts Ids.Count= " + ids.Count);

            ConsumeProducts(ids);
        }

        public void ConsumeProduct(string productId)
        {
            // True marks a single-item consume; the batch paths set it back to false, so the flag
            // reflects the most recent consume call.
            isClearData = true;
            GoogleIAB.consumeProduct(productId);
        }

        public void ConsumeProducts(List<string> productIds)
        {
            isClearData = false;
            GoogleIAB.consumeProducts(productIds.ToArray());
        }

        protected void Term()
        {
            GoogleIAB.unbindService();
        }
    }
}
