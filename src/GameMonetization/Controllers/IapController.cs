/*
 * Runs in-app purchases through Unity IAP and sends each delivered receipt to
 * PanGm.Reporting.Payment for validation before anything is granted. A user purchase starts in
 * BuyItem, and the store answers through ProcessPurchase or the public OnPurchaseFailed. Each
 * delivery with a receipt is queued as a LocalProduct. A polling coroutine started in
 * OnInitialized validates one queued item at a time, holding it in _currentProduct until the
 * reporting callback settles it. Success updates VIP or ad state, confirms the store transaction
 * and fires PurchaseItemSuccessful; failure fires PurchaseItemFailed. Initialize must run and the
 * store must call OnInitialized before buying or restoring works, because the queue and store
 * controller are created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Scripts.Models;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanStats;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms;

namespace GameMonetization.Controllers
{
    /// <summary>
    /// One shared instance is passed to UnityPurchasing.Initialize as the store listener, so every
    /// store callback arrives on it.
    /// </summary>
    public class IapController 
      : IStoreListener
    {
        protected readonly PanLog Log = new PanLog(nameof(IapController));
        
        #region Variables
        
        #region Public
        
        /// <summary>
        /// Returns the static instance created when the class loads.
        /// </summary>
        public static IapController Instance => _instance;
        
        /// <summary>
        /// Filled from the store's product list in OnInitialized and null until then, which BuyItem
        /// and GetUnityProduct check before searching it.
        /// </summary>
        [HideInInspector] public Product[] UnityProductsList;

        [HideInInspector] public string LastTransactionId;

        [HideInInspector] public bool WaitForSubscriptionPaymentResult;

        /// <summary>
        /// Set only by OnInitializeFailed, and BuyItem reports it while initialization has failed.
        /// </summary>
        [HideInInspector] public PurchaseFailureReason PurchaseFailureReason;

        /// <summary>
        /// Set by OnInitializeFailed and reset by OnInitialized; while true, BuyItem fails at once
        /// without contacting the store.
        /// </summary>
        [HideInInspector] public bool InitializationFailed;

        [HideInInspector] public InitializationFailureReason InitializationFailureReason;

        /// <summary>
        /// Fired once the store purchase flow is opened, with the product BuyItem built.
        /// </summary>
        public static event Action<IapProduct> PurchaseItemStarted; 
        
        /// <summary>
        /// The bool is true when the validated purchase was started by the user (IsNewPayment 1),
        /// and false for redelivered or restored ones.
        /// </summary>
        public static event Action<LocalProduct, bool> PurchaseItemSuccessful;
        
        /// <summary>
        /// The bool tells whether the failure concerns a user purchase; the product is null if no
        /// BuyItem has built one yet and no queued product is involved.
        /// </summary>
        public static event Action<IapProduct, PurchaseFailureReason, bool> PurchaseItemFailed;
        
        /// <summary>
        /// Fired after a subscription receipt validates and VIP state is set, with the store
        /// metadata and the new-payment flag.
        /// </summary>
        public static event Action<ProductMetadata, bool> SubscriptionStarted;
        
        /// <summary>
        /// Fired by WaitForRestoration before it waits for the queue to drain; RestorationFinished
        /// follows once it is empty.
        /// </summary>
        public static event Action RestorationStarted;
        
        public static event Action RestorationFinished;
        
        public static event Action StoreProductsListReceived;
        
        public static event Action<InitializationFailureReason> StoreProductsListReceiveFailed;

        /// <summary>
        /// Blocks a second BuyItem while a store purchase flow is open; set in BuyProductWithId and
        /// cleared by ProcessPurchase, OnInitialized and failures not tied to a queued product.
        /// </summary>
        [HideInInspector] public bool IsPurchasing;
        
        #endregion
        
        #region Protected 

        private static readonly IapController _instance = new IapController();

        /// <summary>
        /// Static because IsInitialized reads both references; they are set only in OnInitialized.
        /// </summary>
        private static IStoreController _mStoreController;
        private static IExtensionProvider _mStoreExtensionProvider;

        /// <summary>
        /// ProcessPurchase adds and ValidateProduct removes, so purchases are validated in the
        /// order the store delivered them.
        /// </summary>
        private Queue<LocalProduct> _waitingPurchaseProductsQueue;
        /// <summary>
        /// The purchase under validation; every validation handler reads it, which is why only one
        /// validation runs at a time.
        /// </summary>
        private LocalProduct _currentProduct;
        /// <summary>
        /// Product of the last BuyItem, used by PurchaseItemStarted and by failures not tied to a
        /// queued product.
        /// </summary>
        private IapProduct _tempInappProduct;
        
        /// <summary>
        /// Set by BuyItem and ValidateProduct; BuyItem's search lambdas read it.
        /// </summary>
        private string _productId;
        
        /// <summary>
        /// Gates the validation loop: set in ValidateProduct, cleared by the validation callback,
        /// by ConfirmPendingPurchase and on failed validation.
        /// </summary>
        private bool _isValidationInProgress;
        /// <summary>
        /// Set while an Apple restore waits for the queue to drain; a second RestorePurchases call
        /// returns at once meanwhile.
        /// </summary>
        private bool _isRestoreInProgress;

        /// <summary>
        /// True from BuyItem until the store answers (ProcessPurchase or the failure handler). It
        /// tells user purchases apart from ones the store redelivers at startup or during a
        /// restore; a queued purchase then keeps that label in its IsNewPayment.
        /// </summary>
        private bool _userInitiated;
        

        #endregion
       
        #region Local Vars

        /// <summary>
        /// A store-delivered purchase captured in ProcessPurchase and kept until validated; the
        /// store Product is kept so ConfirmPendingPurchase can be called on it afterwards.
        /// </summary>
        [Serializable]
        public class LocalProduct
        {
            public ProductDefinition Definition;
            public ProductMetadata Metadata;
            public string Receipt;
            public string TransactionId;
            /// <summary>
            /// 1 when _userInitiated was set as ProcessPurchase ran, otherwise 0; handlers compare
            /// it to 1.
            /// </summary>
            public int IsNewPayment;
            public IapProduct IapProduct;
            public Product PurchaseProduct;
        }

        /// <summary>
        /// Id and store type of a product, filled from the store's definition rather than from the
        /// game config.
        /// </summary>
        [Serializable]
        public class IapProduct
        {
            public string Id;
            public ProductType Type;
        }
        #endregion
        
        #endregion
       
        #region Public Methods

        /// <summary>
        /// True only after OnInitialized has stored both references.
        /// </summary>
        public bool IsInitialized => _mStoreController != null && _mStoreExtensionProvider != null;

        public void Initialize()
        {
            // Without subscription mode the store is never set up, and every later purchase or
            // restore fails as not initialized.
            if (!PanGameConfig.IsSubscriptionModeActive) return;
            
            if (IsInitialized)
            {
                Log.Info("Already initialized");
                return;
            }
        
            // Store setup waits until an internet connection is available.
            InternetConnectionController.DoAfterConnectionAvailable(InitializeBuilder);
        }

        /// <summary>
        /// Registers every product in GameConfig's IapProducts by id and type; the store answers on
        /// this instance through OnInitialized or OnInitializeFailed.
        /// </summary>
        private void InitializeBuilder()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var iapProduct in GameConfig.Instance.IapProducts.Values)
            {
                builder.AddProduct(iapProduct.Id, iapProduct.Type);
            }
            UnityPurchasing.Initialize(this, builder);
        }
        
        #endregion
        
        #region IStoreListener Methods
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            InitializationFailed = false;

            _isValidationInProgress = false;
            IsPurchasing = false;

            // A fresh queue drops entries from any earlier initialization; ProcessPurchase, the
            // validation loop and WaitForRestoration all read this one.
            _waitingPurchaseProductsQueue = new Queue<LocalProduct>();
            
            Log.Info("OnInitialized: PASS");

            _mStoreController = controller;
            UnityProductsList = _mStoreController.products.all;
            
            foreach (var unityProduct in UnityProductsList)
            {
                Log.Info(String.Format("Initialized Product ID: {0}", unityProduct.definition.id));
            }
            
            _mStoreExtensionProvider = extensions;
            
            // The loop runs for the rest of the session and keeps polling the queue.
            CoroutineController.StartCoroutine(ValidateWaitingPaymentsQueue());
            
            // Fired last, so listeners can already read UnityProductsList and buy.
            StoreProductsListReceived?.Invoke();
        }
        
        /// <summary>
        /// Only three reasons get a specific log line; any other falls through with the generic
        /// message.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Log.Info("Billing failed to initialize!");
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Log.Error("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Log.Error("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Log.Error("No products available for purchase!");
                    break;
            }
            
            InitializationFailed = true;
            InitializationFailureReason = error;
            // Example: PurchasingUnavailable stays PurchasingUnavailable, while AppNotKnown or
            // NoProductsAvailable become Unknown for later BuyItem failures.
            PurchaseFailureReason = error == InitializationFailureReason.PurchasingUnavailable ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.Unknown;
            StoreProductsListReceiveFailed?.Invoke(error);
        }

        /// <summary>
        /// A call while IsPurchasing is true is dropped with only a log line and no event.
        /// </summary>
        public void BuyItem(string productId)
        {
            if (IsPurchasing)
            {
                Log.Error("Buying Other Product");
                return;
            }
            
            // Set before the init check, so a failure reported from here counts as user-initiated:
            // HandlePurchaseFailed shows PurchaseFailedOverlay and then clears the flag.
            _userInitiated = true;
            
            if (InitializationFailed)
            {
                // Reports an empty id; the event carries _tempInappProduct, which still holds the
                // product of an earlier BuyItem or null.
                OnPurchaseFailed(String.Empty, PurchaseFailureReason);
                return;
            }
            
            _productId = productId;
            // The id must be one of the products the store returned. Otherwise only an error is
            // logged, the user flag is cleared again and no event fires.
            if(UnityProductsList!=null && UnityProductsList.Length>0 && Array.Exists(UnityProductsList, product => product.definition.id.Equals(_productId)))
            {
                // The type comes from the store's product with this id, not from the config.
                IapProduct iapProduct = new IapProduct()
                {
                    Id = productId,
                    Type = Array.Find(UnityProductsList, product => product.definition.id == _productId)
                        .definition.type,
                };
                _tempInappProduct = iapProduct;
                
                BuyProductWithId(iapProduct.Id);
            }
            else
            {
                Log.Error($"Product Type ({productId}) does not exist in IapProducts");
                _userInitiated = false;
            }
        }
        
        private void BuyProductWithId(string productId)
        {
            if (IsInitialized)
            {
                Product product = _mStoreController.products.WithID(productId);
                // A product the store knows but does not currently offer for purchase also ends in
                // the failure branch.
                if (product != null && product.availableToPurchase)
                {
                    Log.Info(String.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    
                    IsPurchasing = true;
                    _mStoreController.InitiatePurchase(product);
                    
                    Dranolio.Plugins.PanNavigation.Nav.Overlay.Open("LoadingOverlay");
                    
                    PurchaseItemStarted?.Invoke(_tempInappProduct);
                }

                else
                {
                    Log.Warning(
                        "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    // The user flag is cleared before reporting, so HandlePurchaseFailed shows no
                    // PurchaseFailedOverlay and the event says userInitiated false.
                    _userInitiated = false;
                    OnPurchaseFailed(productId, PurchaseFailureReason.ProductUnavailable);
                }
            }

            else
            {
                Log.Error("BuyProductID FAIL. Not initialized.");
                _userInitiated = false;
                // Same order as above: cleared first, so this failure is reported as not
                // user-initiated.
                OnPurchaseFailed(productId, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
        
        /// <summary>
        /// Called by the store for each delivered purchase, whether user-started, redelivered at
        /// startup or restored. Nothing is granted here; the purchase only joins the validation
        /// queue.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Log.Info("Process Purchase Start");
            
            // Any store answer ends the open purchase flow, so BuyItem can be used again.
            IsPurchasing = false;
            
            Product purchaseProduct = args.purchasedProduct;
            
            IapProduct iapProduct = new IapProduct
            {
                Type = purchaseProduct.definition.type,
                Id = purchaseProduct.definition.id
            };
            
            // A delivery without a receipt, or for an unavailable product, is reported failed and
            // completed with the store instead of being queued; HandlePurchaseFailed clears
            // _userInitiated on that path.
            if (!purchaseProduct.hasReceipt || !purchaseProduct.availableToPurchase)
            {
                Log.Warning($"!purchaseProduct.hasReceipt {!purchaseProduct.hasReceipt}, !purchaseProduct.availableToPurchase {!purchaseProduct.availableToPurchase}");
                OnPurchaseFailed(purchaseProduct.definition.id, PurchaseFailureReason.ProductUnavailable);
                return PurchaseProcessingResult.Complete;
            }
            
            Log.Info("Process Purchase Start 1");

            LocalProduct localProduct = new LocalProduct()
            {
                Definition = purchaseProduct.definition,
                Metadata = purchaseProduct.metadata,
                Receipt = purchaseProduct.receipt,
                TransactionId = purchaseProduct.transactionID,
                IsNewPayment = _userInitiated ? 1 : 0,
                IapProduct = iapProduct,
                PurchaseProduct = purchaseProduct
            };
        
            Log.Info("Product Receipt: " + purchaseProduct.receipt);
            _waitingPurchaseProductsQueue.Enqueue(localProduct);
            Log.Info("WaitingPurchaseProductsQueue Count >> " + _waitingPurchaseProductsQueue.Count);
            
            // User purchases stay pending with the store until validation confirms them;
            // redelivered and restored ones complete at once but are still validated from the
            // queue. Example: BuyItem then ProcessPurchase gives IsNewPayment 1 and Pending, while
            // a startup redelivery gives 0 and Complete.
            PurchaseProcessingResult result = _userInitiated ? PurchaseProcessingResult.Pending : PurchaseProcessingResult.Complete;
            // Cleared so a later redelivery is not labelled as the user's purchase.
            _userInitiated = false;
            return result;
        }

        /// <summary>
        /// Rechecks a stored subscription receipt outside the purchase queue. The receipt goes to
        /// the callback, so _currentProduct stays with the purchase being validated.
        /// </summary>
        public void ValidateSubscription(string receiptData)
        {
            // Sent as a subscription but not a new payment, with no price or currency, since an
            // existing receipt is rechecked.
            PanGm.Reporting.Payment(GameConfig.Instance.GameId, true, receiptData, false, null, null, (isSuccess, result) => OnContinuingSubscriptionValidationCompleted(isSuccess, result, receiptData));
        }

        /// <summary>
        /// Failure turns VIP off with an empty receipt and zero expiry; success stores this receipt
        /// together with the ExpireDate from the result.
        /// </summary>
        private void OnContinuingSubscriptionValidationCompleted(bool isSuccess, Dictionary<string, object> result, string receiptData)
        {
            Log.Info("Validate Continuing Subscription");

            if (isSuccess == false)
            {
                Log.Error("Subscription Validation is FAILED!");
                PlayerData.Instance.SetVipState(false, String.Empty, 0);
                return;
            }
            // ExpireDate must be present and parse as a long; SetVipState stores the parsed value,
            // and FromUnixTimestamp only converts it for the log.
            var expirationDate = long.Parse(result["ExpireDate"].ToString());
            Log.Warning("Subscription End Date: " + expirationDate, "ValidateWaitingPaymentCoroutine");
            Log.Warning("Subscription End Date: " + expirationDate.FromUnixTimestamp(), "ValidateWaitingPaymentCoroutine");
            PlayerData.Instance.SetVipState(true, receiptData, expirationDate);
        }

        /// <summary>
        /// Polls once per second of real time, unaffected by time scale, and starts a validation
        /// whenever none is running and the queue holds items.
        /// </summary>
        private IEnumerator ValidateWaitingPaymentsQueue()
        {
            while (true)
            {
                if (_isValidationInProgress == false && _waitingPurchaseProductsQueue.Count > 0)
                {
                    ValidateProduct();
                    // Skips the wait. ValidateProduct has set the in-progress flag, so the next
                    // pass yields unless the callback already finished synchronously, in which
                    // case the next item starts at once.
                    continue;
                }

                yield return new WaitForSecondsRealtime(1);
            }
        }
        
        private void ValidateProduct()
        {
            // Set before the asynchronous report, so the poll loop cannot start a second
            // validation meanwhile.
            _isValidationInProgress = true;
            
            Log.Info("Queue count: " + _waitingPurchaseProductsQueue.Count, "ValidateProduct");
            var product = _waitingPurchaseProductsQueue.Dequeue();
            // From here until the callback, every validation handler reads this product through
            // _currentProduct.
            _currentProduct = product;
            
            _productId = product.IapProduct.Id;
            
            Log.Info("InProgress Definition >> " + product.Definition.id);
            Log.Info("InProgress Transaction >> " + product.TransactionId);
                
            // The callback clears the flag only after OnPurchaseValidationCompleted has run, which
            // lets the loop take the next item.
            ValidateWaitingPayments(product.Receipt, isSuccess =>
            {
                _isValidationInProgress = false;
            });
        }

        private void ValidateWaitingPayments(string receiptData, Action<bool> actionToInvoke = null)
        {

            // Reports the product's own IsNewPayment, as a newer purchase may have started since.
            PanGm.Reporting.Payment(GameConfig.Instance.GameId, _currentProduct.IapProduct.Type == ProductType.Subscription,
                receiptData, _currentProduct.IsNewPayment == 1, _currentProduct.Metadata.localizedPrice, _currentProduct.Metadata.isoCurrencyCode, (isSuccess, result) =>
                {
                    // The result handler runs first; actionToInvoke then gets the same success
                    // flag.
                    OnPurchaseValidationCompleted(isSuccess, result);
                    actionToInvoke?.Invoke(isSuccess);
                });
        }
        
        private void OnPurchaseValidationCompleted(bool isSuccess, Dictionary<string, object> result)
        {
            var isSubscription = _currentProduct.IapProduct.Type == ProductType.Subscription;

            if (isSuccess == false)
            {
                Log.Error($"Validation is FAILED. CurrentProduct: " + _currentProduct.TransactionId);
                // Only subscriptions lose VIP on a failed validation; other types change no player
                // state.
                if (isSubscription)
                {
                    PlayerData.Instance.SetVipState(false, String.Empty, 0);
                }
                
                // Reported as SignatureInvalid together with the queued product, so the failure
                // carries this product's IsNewPayment label.
                OnPurchaseFailed(_currentProduct.Definition.id, PurchaseFailureReason.SignatureInvalid, _currentProduct);
                // The store transaction is confirmed even though validation failed, so it is not
                // left pending.
                ConfirmPendingPurchase(_currentProduct.PurchaseProduct);
                _isValidationInProgress = false;
                return;
            }

            if (isSubscription)
            {
                // Same ExpireDate handling as the continuing check, but the queued product's
                // receipt is stored.
                var expirationDate = long.Parse(result["ExpireDate"].ToString());
                Log.Warning("Subscription End Date: " + expirationDate, "ValidateWaitingPaymentCoroutine");
                Log.Warning("Subscription End Date: " + expirationDate.FromUnixTimestamp(), "ValidateWaitingPaymentCoroutine");
                
                PlayerData.Instance.SetVipState(true, _currentProduct.Receipt, expirationDate);
                
                SubscriptionStarted?.Invoke(_currentProduct.Metadata, _currentProduct.IsNewPayment == 1);
            }
            
            else if (_currentProduct.IapProduct.Type == ProductType.NonConsumable)
            {
                // A validated non-consumable turns ads off; consumables change no state here and
                // go straight to the success path.
                PanPlayerData.IsAdsActive = false;
            }
            
            OnInAppProductBought(true, new IapProduct
            {
                Type = _currentProduct.Definition.type,
                Id = _currentProduct.Definition.id
            });
        }

        /// <summary>
        /// Confirms the store transaction before deciding, so the purchase is completed whether
        /// success or failure is then reported.
        /// </summary>
        private void OnInAppProductBought(bool opResult, IapProduct iapProduct)
        {
            Log.Debug("OpResult: " + opResult, "OnProductBought");
            Log.Debug("Current Product: " + _currentProduct.PurchaseProduct.transactionID, "OnProductBought");
            
            ConfirmPendingPurchase(_currentProduct.PurchaseProduct);
           
            if (opResult == false || iapProduct == null)
            {
                OnPurchaseFailed(_currentProduct.Definition.id, PurchaseFailureReason.Unknown, _currentProduct);
                return;
            }
            
            HandlePurchaseSuccessful();
        }
        
        private void ConfirmPendingPurchase(Product product)
        {
            Log.Warning(String.Format("product id: {0}", product.definition.id));
            Log.Warning(String.Format("Confirm pending purchases. product hasReceipt: {0}", product.hasReceipt));
            Log.Warning(String.Format("Confirm pending purchases. initialized: {0}", IsInitialized));
            
            // Cleared before the early return, so the queue moves on even when nothing can be
            // confirmed.
            _isValidationInProgress = false;
            
            // Nothing is sent to the store before initialization or for a product without a
            // receipt.
            if (!IsInitialized || !product.hasReceipt)
                return;

            Log.Warning("Pending purchase condition passed, confirming pending purchase.");
            _mStoreController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Internal failures pass a product id and, for failed validations, the queued product.
        /// </summary>
        private void OnPurchaseFailed(string productId, PurchaseFailureReason failureReason, LocalProduct localProduct = null)
        {
            Log.Warning(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                productId,
                failureReason));
            
            HandlePurchaseFailed(failureReason, localProduct);
        }
        
        /// <summary>
        /// The store's own failure callback, for example a cancelled purchase; with no queued
        /// product, it ends the open purchase and uses _userInitiated.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Log.Warning(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId,
                failureReason));
            
            HandlePurchaseFailed(failureReason);
        }
        
        private void HandlePurchaseFailed(PurchaseFailureReason failureReason, LocalProduct localProduct = null)
        {
            // A failed validation reports its queued product with that product's own label and
            // leaves the flags of a purchase started since alone. Other failures concern the
            // purchase the user started, if any.
            var userInitiated = localProduct != null ? localProduct.IsNewPayment == 1 : _userInitiated;
            if (localProduct == null)
            {
                IsPurchasing = false;
            }
            
            // Without a queued product, the event carries _tempInappProduct from the last BuyItem.
            IapProduct iapProduct = localProduct != null ? localProduct.IapProduct : _tempInappProduct;

            // Only user purchases show PurchaseFailedOverlay; RateUsController reacts when that
            // overlay closes.
            if (userInitiated)
            {
                Dranolio.Plugins.PanNavigation.Nav.Overlay.CloseAndDo(() =>
                {
                    Dranolio.Plugins.PanNavigation.Nav.Overlay.Open("PurchaseFailedOverlay");
                });
            }
            
            PurchaseItemFailed?.Invoke(iapProduct, failureReason, userInitiated);
            
            if (localProduct == null)
            {
                // Cleared only after listeners have run.
                _userInitiated = false;
            }
        }
        
        /// <summary>
        /// Shows PurchaseSuccessOverlay only for new payments; redelivered and restored purchases
        /// fire the event without any overlay.
        /// </summary>
        private void HandlePurchaseSuccessful()
        {
            if (_currentProduct.IsNewPayment == 1)
            {
                Dranolio.Plugins.PanNavigation.Nav.Overlay.CloseAndDo(() =>
                {
                    Dranolio.Plugins.PanNavigation.Nav.Overlay.Open("PurchaseSuccessOverlay");
                });
            }
            
            PurchaseItemSuccessful?.Invoke(_currentProduct, _currentProduct.IsNewPayment == 1);
        }

        /// <summary>
        /// Returns null before initialization or when no id matches. Only the argument is
        /// lowercased, so "Pack_A" finds a product only if its store id is "pack_a".
        /// </summary>
        public Product GetUnityProduct(string productId)
        {
            if (UnityProductsList == null)
                return null;

            return Array.Find(UnityProductsList, x => x.definition.id == productId.ToLower());
        }

        /// <summary>
        /// Restores only on iPhone and macOS players; restored purchases come back through
        /// ProcessPurchase as non-user purchases and join the queue.
        /// </summary>
        public void RestorePurchases()
        {
            if (_isRestoreInProgress)
                return;
            
            if (!IsInitialized)
            {
                Log.Warning("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Log.Info("RestorePurchases started ...");
                // Set before the request and cleared only when WaitForRestoration sees an empty
                // queue.
                _isRestoreInProgress = true;

                var apple = _mStoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                    // Started inside the restore callback, so the wait begins once the store has
                    // answered.
                    CoroutineController.StartCoroutine(WaitForRestoration());

                    Log.Info("RestorePurchases continuing: " + result +
                              ". If no further messages, no purchases available to restore.");
                });
            }

            else
            {
                Log.Info("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
                // Other platforms report a failure with ExistingPurchasePending, labelled by
                // whatever _userInitiated holds at that moment.
                OnPurchaseFailed(String.Empty, PurchaseFailureReason.ExistingPurchasePending);
            }
        }

        private IEnumerator WaitForRestoration()
        {
            Dranolio.Plugins.PanNavigation.Nav.Overlay.Open("LoadingOverlay");
            
            RestorationStarted?.Invoke();
            // The count reaches zero when the last item is taken for validation, so that item's
            // validation may still be running when this resumes.
            yield return new WaitUntil(() => _waitingPurchaseProductsQueue.Count == 0);

            _isRestoreInProgress = false;

            Dranolio.Plugins.PanNavigation.Nav.Overlay.Close();
            
            RestorationFinished?.Invoke();
        }
        
        #endregion
    }
}
