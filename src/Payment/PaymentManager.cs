/*
 * Wraps the Google Play billing plugin events around a MonoBehaviour singleton that loads the
 * product catalogue, runs purchases and consumes bought items. Init first fetches the deposit
 * product list from the game server, copies its product ids, and initializes the store; the
 * billing-supported event then queries those ids, and the inventory result fills Products and
 * fires the list callback. A successful purchase writes the order id, token, JSON and signature to
 * PlayerPrefs so an unfinished transaction survives a restart, and Success later clears them.
 * Callers register result callbacks with the Set methods before starting each operation, because
 * every event reads whatever callback is currently stored.
 */
using System;
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Prime31;
using UnityEngine;

namespace Payment
{
	/// <summary>
	/// Payment manager for MonoBehaviour
	/// </summary>
	public class PaymentManager : PaymentBase
	{
		/// <summary>
		/// Values are set explicitly, so the integer of each member stays fixed even if members are
		/// reordered.
		/// </summary>
		public enum ErrorType : int
		{
			None = 0,
			NotSupported = 1,
			GetListFailed = 2,
			PurchaseCancel = 3,
			PurchaseFailed = 4,
			SaveReceiptFailed = 5,
			InvalidReceiptData = 6,
			ConsumeFailed = 7,
			SuspendResume = 8,
		}

		public delegate void PaymentGetListCallback(List<ProductData> products);
		public delegate void PaymentSuccessCallback(ProductData product);
		public delegate void PaymentFailedCallback(ErrorType error);

        /// <summary>
        /// Set only by the first Awake; later instances never replace it.
        /// </summary>
        private static PaymentManager instance;
        /// <summary>
        /// Static, so it keeps the last reported error across instances; it is written only on the
        /// paths in Error and TimeoutError that report the error.
        /// </summary>
        public static ErrorType lastErrorCode;

        private System.Action<bool> initCallback;
        private PaymentGetListCallback getListCallback;							///< 一覧取得完了時に呼ばれるコールバック
		private PaymentSuccessCallback successCallback;							///< 購入完了時の呼ばれるコールバック
		private PaymentFailedCallback getListFailedCallback;
		private PaymentFailedCallback purchaseFailedCallback;

        /// <summary>
        /// These strings are the PlayerPrefs keys for the persisted purchase state. Renaming one
        /// makes data saved under the old key unreadable.
        /// </summary>
        private readonly string statusKey = "pz_statusKey";
        private readonly string bridgeKey = "pz_bridgeKey";
        private readonly string receiptKey = "pz_transaction";
        private readonly string productKey = "pz_productKey";
        private readonly string priceKey = "pz_priceKey";
        private readonly string tokenKey = "pz_purchaseToken";
        private readonly string jsonKey = "pz_productJson";
        private readonly string signatureKey = "pz_productSignature";
        private readonly string consumeKey = "pz_isConsume";
        private readonly string transactionId = "pz_transactionId";

        /// <summary>
        /// Set true by Init and by every Error, and false by Purchase.
        /// </summary>
        public bool isRestoreIOS = false;		// iOS用処理
        private PaymentSuccessCallback restoreIOSSuccessCallback;				///< 購入完了時の呼ばれるコールバック
        private PaymentFailedCallback restoreIOSPurchaseFailedCallback;

        private System.Action consumeSuccessCallback;
        private System.Action consumeFailureCallback;

        private List<string> productIds = new List<string>();

        public List<ProductData> Products { get; private set; }

        /// <summary>
        /// Persisted in PlayerPrefs and saved immediately, so the value outlives the app session;
        /// reads 0 when never set.
        /// </summary>
        public int BridgeTransId
        {
            get
            {
                return PlayerPrefs.GetInt(bridgeKey, 0);
            }
            set
            {
                Debug.LogWarning("///////  Set bridgeKey = " + value);
                PlayerPrefs.SetInt(bridgeKey, value);
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Returns an empty string, not null, when no price has been stored yet.
        /// </summary>
        public string Price
        {
            get
            {
                return PlayerPrefs.GetString(priceKey, string.Empty);
            }
            set
            {
                Debug.LogWarning("///////  Set priceKey = " + value);
                PlayerPrefs.SetString(priceKey, value);
                PlayerPrefs.Save();
            }
        }

        public static PaymentManager Instance
        {
            get { return instance; }
        }

        public PaymentManager()
		{
		}

		protected override void Awake()
		{
            // Only the first instance wires the billing events, so each plugin event reaches one
            // handler and a second manager stays inert.
            if (instance == null) {
                instance = this;
                this.Products = new List<ProductData>();
                base.Awake();
                // ストアの応答をこのマネージャーの処理につなぐ（初期化できたら商品一覧を問い合わせる）
                GoogleIABManager.billingSupportedEvent += RequestProductData;
                // Remembers the purchases the store still reports as owned, which
                // IsResumeUnusedConsumeData and ConsumeUnusedProducts rely on, before converting
                // the returned SKUs into ProductData.
                GoogleIABManager.queryInventorySucceededEvent += (purchases, skus) => { unusedPurchaseData = purchases; UpdateProductList(ProductDataManager.GetProductList(skus)); };
                // This path goes through Error, so it notifies the purchase failure callback.
                GoogleIABManager.queryInventoryFailedEvent += error => GetListFailed(ErrorType.GetListFailed);
                GoogleIABManager.purchaseSucceededEvent += SaveReceiptData;
                GoogleIABManager.purchaseFailedEvent += (error, response) => Error(ErrorType.PurchaseFailed);
                GoogleIABManager.consumePurchaseSucceededEvent += OnOnConsumeSuccess;
                GoogleIABManager.consumePurchaseFailedEvent += OnOnConsumeFailure;
            }
		}

        /// <summary>
        /// The order matters: the list callbacks must be in place before Initialize, because the
        /// inventory query that follows billing support fires them. productIds must also be filled
        /// from the server data before the store reports billing support, since RequestProductData
        /// reads that list.
        /// </summary>
        public void Init(System.Action<bool> initCallback = null)
        {
            isRestoreIOS = true;
            Debug.LogWarning("-------- Init SetGetListCallback (null, null) ゲームサーバー一覧取得開始");
            this.initCallback = initCallback;
            SetGetListCallback(new PaymentGetListCallback(InitFinish), new PaymentFailedCallback(InitFinishError));
            NetworkSCWebManager.Instance.DepositGet((NwSCWebRequestBase res) => {
                Debug.LogWarning("-------- ゲームサーバー商品一覧取得完了");
                SetProductIds();
                this.Initialize();
            });
        }

        // SetGetListで使用
		public void InitFinish( List<ProductData> products ) 
		{
            if (null != initCallback) {
                initCallback(true);
            }
		}

        // SetGetListで使用
		public void InitFinishError( ErrorType error ) 
		{
            if (null != initCallback) {
                Debug.Log ("------ InitFinishError ");
                initCallback(false);
            }
		}

		/// <summary>
		/// Builds a new list on each call instead of appending, so repeated calls do not pile up
		/// ids. Duplicate ids in the server data are kept as they are.
		/// </summary>
		public void SetProductIds()
		{
            Debug.LogWarning("------ SetProductIds ");
			Circle.Data.GameData gameData = GameManager.Instance.GameData;
			this.productIds = new List<string>();
            foreach( var productList in gameData.depositProduct.depositProductList ) {
				productIds.Add( productList.productId );
			}
		}

        /// <summary>
        /// load_productidsで使用
        /// </summary>
        public void SetGetListCallback( PaymentGetListCallback getListCallback, PaymentFailedCallback failedCallback )
		{
            Debug.LogWarning("------ SetGetListCallback ");
            this.getListCallback = getListCallback;
			this.getListFailedCallback = failedCallback;
		}

        /// <summary>
        /// Replaces both purchase callbacks. Passing null removes them, and later results then only
        /// update state without notifying anyone.
        /// </summary>
        public void SetPurchaseCallback( PaymentSuccessCallback successCallback, PaymentFailedCallback failedCallback )
		{
            Debug.LogWarning("------ SetPurchaseCallback ");
			this.successCallback = successCallback;
			this.purchaseFailedCallback = failedCallback;
		}

        public void SetRestoreGetIOSCallback( PaymentSuccessCallback restoreIOSSuccessCallback, PaymentFailedCallback restoreIOSPurchaseFailedCallback )
        {
            Debug.LogWarning("------ SetRestoreIOSCallback ");
            this.restoreIOSSuccessCallback = restoreIOSSuccessCallback;
            this.restoreIOSPurchaseFailedCallback = restoreIOSPurchaseFailedCallback;
        }

        public void SetConsumeCallback(System.Action successCallback, System.Action failedCallback)
        {
            Debug.LogWarning("------ SetConsumeCallback ");
            this.consumeSuccessCallback = successCallback;
            this.consumeFailureCallback = failedCallback;
        }

        /// <summary>
        /// ProductId and Price are persisted before the store call, so a purchase interrupted by a
        /// restart still knows what was being bought.
        /// </summary>
        public override void Purchase(string productId, string price)
        {
            Debug.LogWarning("------////////////////////  Purchase id=" + productId);
            this.ProductId = productId;
            this.Price = price;
            isRestoreIOS = false;
            base.Purchase(productId, price);
        }

        /// <summary>
        /// This is hooked to the billing-supported event in Awake. It queries whatever ids
        /// SetProductIds last loaded. With an empty list, the overload is still called with no ids.
        /// </summary>
        public override void RequestProductData()
        {
            Debug.LogWarning("------ RequestProductData Ids.Count= " + productIds.Count);
            foreach (string productId in productIds) {
                Debug.LogWarning("RequestProductData productId = " + productId);
            }
            RequestProductData(productIds);
        }


        /// <summary>
        /// アイテム一覧取得後にコールされる
        /// </summary>
        /// <param name="products">Products.</param>
        public void UpdateProductList( List<ProductData> products )
		{
            Debug.LogWarning("------ UpdateProductList Start! ");

            // An empty result leaves the previously loaded list in place. For example, loading 5
            // products and then getting 0 keeps the 5, and the callback below receives those 5.
            if (products.Count > 0) {
                this.Products = products;
                this.baseProducts = products;
            }
            // The callback gets Products rather than the argument, so it sees the kept list when
            // the new one was empty.
            if (this.getListCallback != null) {
                Debug.LogWarning("------- UpdateProductList products.Count = " + products.Count);
    			this.getListCallback( Products );
    		}
		}

        /// <summary>
        /// Assigning null deletes the key instead of storing a value. That deletion is what turns
        /// IsResumeTransactions false again.
        /// </summary>
        public string ReceiptData
        {
            get
            {
                return PlayerPrefs.GetString(receiptKey, null);
            }
            set
            {
                Debug.LogWarning("///////  Set ReceiptData = " + value);
                if (value != null) {
                    PlayerPrefs.SetString(receiptKey, value);
                } else {
                    PlayerPrefs.DeleteKey(receiptKey);
                }
                PlayerPrefs.Save();
            }
        }
        public string ProductId
        {
            get
            {
                return PlayerPrefs.GetString(productKey, null);
            }
            set
            {
                Debug.LogWarning("///////  Set ProductKey = " + value);
                PlayerPrefs.SetString(productKey, value);
                PlayerPrefs.Save();
            }
        }
        public string PurchaseToken
        {
            get
            {
                return PlayerPrefs.GetString(tokenKey, null);
            }
            set
            {
                Debug.LogWarning("///////  Set PurchaseToken = " + value);
                PlayerPrefs.SetString(tokenKey, value);
                PlayerPrefs.Save();
            }
        }
        public string ProductJson
        {
            get
            {
                return PlayerPrefs.GetString(jsonKey, null);
            }
            set
            {
                Debug.LogWarning("///////  Set ProductJson = " + value);
                PlayerPrefs.SetString(jsonKey, value);
                PlayerPrefs.Save();
            }
        }
        public string ProductSignature
        {
            get
            {
                return PlayerPrefs.GetString(signatureKey, null);
            }
            set
            {
                Debug.LogWarning("///////  Set ProductSignature = " + value);
                PlayerPrefs.SetString(signatureKey, value);
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Reads true when the key is absent, so a fresh install counts as having nothing left to
        /// consume. SaveReceiptData sets it false and a consume success sets it true.
        /// </summary>
        public bool IsConsume
        {
            get
            {
                return (PlayerPrefs.GetInt(consumeKey, 1) == 1);
            }
            set
            {
                Debug.LogWarning("///////  Set IsConsume = " + value);
                PlayerPrefs.SetInt(consumeKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        public string TransactionId
        {
            get
            {
                return PlayerPrefs.GetString(transactionId, null);
            }
            set
            {
                Debug.LogWarning("///////  Set TransactionId = " + value);
                PlayerPrefs.SetString(transactionId, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Stops the suspend timeout first, because a purchase result has arrived and Update must
        /// not also report a timeout. The receipt fields are written, each saving PlayerPrefs,
        /// before the callback runs, so a crash inside the callback still leaves the transaction
        /// recoverable.
        /// </summary>
        public void SaveReceiptData(Prime31.GooglePurchase purchase)
        {
            StopTimeoutCount();
            Debug.LogWarning("SaveReceiptData ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ");
            IsConsume = false;
            ReceiptData = purchase.orderId;
            ProductId = purchase.productId;
            PurchaseToken = purchase.purchaseToken;
            ProductJson = purchase.originalJson;
            ProductSignature = purchase.signature;

            if (this.successCallback != null) {
                // The lookup can pass null when the purchased id is not in Products.
                this.successCallback(GetProductData(purchase.productId));
            }
        }

        public void OnOnConsumeSuccess(Prime31.GooglePurchase purchase)
        {
            Debug.LogWarning("------ OnConsumeSuccess !!!!!wwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwww");
            IsConsume = true;

            if (null != consumeSuccessCallback) {
                consumeSuccessCallback();
            }
        }

        public void OnOnConsumeFailure(string error)
        {
            Debug.LogWarning("------ OnOnConsumeFailure !!!!!wwwwwwwwwwwwwww error =" + error);
            if (null != consumeFailureCallback) {
                consumeFailureCallback();
            }
        }

		/// <summary>
		/// Consumes the product id stored by the last Purchase or SaveReceiptData, which may come
		/// from a previous session.
		/// </summary>
		public void CurrentConsume()
		{
            Debug.LogWarning("CurrentConsume");
			this.ConsumeProduct( this.ProductId );
		}

        public void CurrentConsumeId(string productId)
        {
            Debug.LogWarning("CurrentConsumeId = " + productId);
            this.ConsumeProduct(productId);
        }

		/// <summary>
		/// Only non-null arguments replace the stored purchase callbacks, so calling with no
		/// arguments keeps the existing ones.
		/// </summary>
		public void RetryCurrentConsume( PaymentSuccessCallback successCallback = null, PaymentFailedCallback failedCallback = null )
		{
            Debug.LogWarning("RetryCurrentConsume");

			if( successCallback != null ) {
				this.successCallback = successCallback;
			}
			if( failedCallback != null ) {
				this.purchaseFailedCallback = failedCallback;
			}
			this.ConsumeProduct( this.ProductId );
		}


		#region --------------------------------------------------------
		// response

        public bool IsResumeTransactions
        {
            // True while a receipt from SaveReceiptData has not yet been cleared by Success,
            // meaning a purchase was completed but not finished.
            get
            {
                return PlayerPrefs.HasKey(receiptKey);
            }
        }

        public bool IsResumeUnusedConsumeData
        {
            get
            {
                return this.unusedPurchaseData.Count > 0;
            }
        }

        /// <summary>
        /// Stores the consume callbacks before branching, because the consume success and failure
        /// events report through them. When nothing is left unconsumed, success is reported right
        /// away without asking the store.
        /// </summary>
        public void ConsumeUnusedProducts(System.Action successCallback, System.Action failedCallback)
        {
            Debug.Log("------- Manager ConsumeUnusedProducts START !!");

            this.consumeSuccessCallback = successCallback;
            this.consumeFailureCallback = failedCallback;
            if (IsResumeUnusedConsumeData) {
                Debug.Log("------- Goto ConsumeUnusedProducts");
                this.ConsumeUnusedProducts();
            } else {
                Debug.Log("------- Don't Consume !!! Goto successCallback");
                successCallback();     // 終了処理へ
            }
        }

		// 購入成功
		public override void Success() 
		{
            Debug.LogWarning(" -------------- Successs");

            StopTimeoutCount();
            IsBusy = false;

			this.ReceiptData = null;
			this.ProductId = null;
			this.PurchaseToken = null;
			this.ProductJson = null;
			this.ProductSignature = null;

			if( this.successCallback != null ) {
				this.successCallback( this.GetProductData( this.curProductId ) );
			}
        }

		// 購入失敗
		public override void Error( ErrorType errorType )
		{
            Debug.LogWarning(" -------------- Error" + errorType);
            isRestoreIOS = true;
            IsBusy = false;
            StopTimeoutCount();

            if (errorType == ErrorType.NotSupported) {
                lastErrorCode = errorType;
                if (this.purchaseFailedCallback != null) {
                    this.purchaseFailedCallback(errorType);
                }                
            } else if( errorType == ErrorType.SuspendResume) {
                StartTimeoutCount();
            } else {
                if( this.purchaseFailedCallback != null ) {
                    lastErrorCode = errorType;
                    this.purchaseFailedCallback( errorType );
                }
            }
		}

        /// <summary>
        /// Reports the suspend case as SuspendResume once the countdown runs out. Stopping the
        /// countdown first keeps it from firing again on the next frame.
        /// </summary>
        void TimeoutError()
        {
            StopTimeoutCount();
            if (this.purchaseFailedCallback != null)
            {
                var errorType = ErrorType.SuspendResume;
                lastErrorCode = errorType;
                this.purchaseFailedCallback(errorType);
            }    
        }

        /// <summary>
        /// OnMsgPayPurchaseRequestの中でコールする
        /// </summary>
        /// <param name="bridgeTransId">Bridge trans identifier.</param>
        public void SaveBridgeTransId( int bridgeTransId )
        {
            Debug.LogWarning("SaveBridgeTransId = " + bridgeTransId);
            this.BridgeTransId = bridgeTransId;
        }

		void RequestSendReceiptData()
		{
            Debug.LogWarning("--------- RequestSendReceiptData() ここにはこないはず");

		}

		// レシート送信成功
		void SavePurchaseSuccess()
		{
            Debug.LogWarning(" -------------- SavePurchaseSuccess");
			Success();
		}

		// レシート送信失敗
		void SavePurchaseFailed( ErrorType error )
		{
            Debug.LogWarning(" -------------- SavePurchaseFailed");
        
		}

        /// <summary>
        /// Rebuilds productIds from the game data the same way SetProductIds does, also logging
        /// each id.
        /// </summary>
        void GetListSuccess()
		{
            Debug.LogWarning(" -------------- GetListSuccess()");
            Circle.Data.GameData gameData = GameManager.Instance.GameData;
			this.productIds = new List<string>();
            foreach( var productList in gameData.depositProduct.depositProductList ) {
                Debug.LogWarning(" -------------- productList.productId = " + productList.productId);
				productIds.Add( productList.productId );
			}
		}

		// 一覧取得失敗
		void GetListFailed( ErrorType error )
		{
            Debug.LogWarning( "*** PaymentManager: error=" + error);
			this.Error( ErrorType.GetListFailed );
		}

		// 商品データ取得
		ProductData GetProductData( string productId )
		{
            Debug.LogWarning("*** PaymentManager: GetProductData=" + productId);
			ProductData retData = null;
			foreach( ProductData product in this.Products ) {
				if( product.productId == productId ) {
					retData = product;
					break;
				}
			}
            Debug.LogWarning(" --------!!!!!------ retData = " + retData);
            return retData;
		}

        /// <summary>
        /// Adds the frame time while the countdown is enabled and fires after more than 10 seconds
        /// in total. For example, at 60 frames per second that is about 601 frames, and the counter
        /// resets through StopTimeoutCount.
        /// </summary>
        public void Update()
        {
            if (isEnableTimeout) {
                sleepCount += Time.deltaTime;
                if (sleepCount > 10.0f) {
                    Debug.Log("------------- Suspend Timeout !!");
                    StopTimeoutCount();
                    TimeoutError();
                }
            }
        }

        /// <summary>
        /// Hands teardown to the base class's Term when the object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            this.Term();
        }


        /// <summary>
        /// Volatile so a write made on one thread is seen by reads on another without caching.
        /// </summary>
        private volatile bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; }
        }

        void OnApplicationPause(bool pause)
        {
        }

        /// <summary>
        /// Resets the persisted bridge transaction id to 0, the same value the getter returns when
        /// nothing was ever saved.
        /// </summary>
        public void SetRestoreStatusReady()
        {
            Debug.LogWarning("-------- SetRestoreStatusReady");
            BridgeTransId = 0;
        }

        // Timeout判定用の時間計測
        public bool isEnableTimeout = false;
        float sleepCount = 0.0f;
        bool isTimeout = false;

        /// <summary>
        /// Restarting the countdown always resets the elapsed time, so each SuspendResume error
        /// gets a full 10 seconds.
        /// </summary>
        public void StartTimeoutCount()
        {
            this.isEnableTimeout = true;
            this.sleepCount = 0;
            this.isTimeout = false;
        }

        /// <summary>
        /// Called by every result path before it notifies anyone, so a late result cancels a
        /// pending timeout report.
        /// </summary>
        public void StopTimeoutCount()
        {
            this.isEnableTimeout = false;
            this.sleepCount = 0;
            this.isTimeout = false;
        }
            
        #endregion ----------------------------------------------------
	}
}
