// Stand-in for the billing store behind Unity IAP (not Unity API): a billing store stand-in that answers unpaid. Every
// purchase fails with PaymentDeclined unless a test's own call sets StandInStore.ApprovePurchases; the game and the
// example never set it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Test-only switch: when true the store takes the payment and delivers the purchase with a receipt.</summary>
        public static bool ApprovePurchases;

        /// <summary>Store-side prices by product id (USD); products not listed cost DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

        private const decimal DefaultPrice = 4.99m;

        /// <summary>Transactions delivered with Pending and not yet confirmed through ConfirmPendingPurchase.</summary>
        public static readonly List<string> PendingTransactions = new List<string>();

        private readonly IStoreListener _listener;

        internal StandInStore(IStoreListener listener, ProductDefinition[] definitions)
        {
            _listener = listener;
            products = new ProductCollection(Array.ConvertAll(definitions, definition =>
            {
                var price = Prices.TryGetValue(definition.id, out var p) ? p : DefaultPrice;
                var priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                return new Product(definition, new ProductMetadata(priceString, definition.id, string.Empty, "USD", price));
            }));
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            EngineHost.NextFrame.Add(() =>
            {
                if (!ApprovePurchases)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = JsonConvert.SerializeObject(new
                {
                    Store = "StandInStore",
                    TransactionID = product.transactionID,
                    Payload = JsonConvert.SerializeObject(new { productId = product.definition.id, type = product.definition.type.ToString() }),
                });
                Deliver(product);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            PendingTransactions.Remove(product.transactionID);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>Delivers again every non-consumable and subscription bought from this store, then reports success.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.NextFrame.Add(() =>
            {
                foreach (var product in products.all)
                {
                    if (product.hasReceipt && product.definition.type != ProductType.Consumable)
                    {
                        Deliver(product);
                    }
                }
                callback(true);
            });
        }

        private void Deliver(Product product)
        {
            if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending
                && !PendingTransactions.Contains(product.transactionID))
            {
                PendingTransactions.Add(product.transactionID);
            }
        }
    }
}
