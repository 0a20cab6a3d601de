// Stand-in for Unity IAP (UnityEngine.Purchasing): configuration and initialization, answered by StandInStore on a later frame.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        /// <summary>On a later frame the store answers OnInitialized with the configured products, priced by StandInStore,
        /// or OnInitializeFailed(NoProductsAvailable) when none were added.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.Products.ToArray();
            EngineHost.NextFrame.Add(() =>
            {
                if (definitions.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StandInStore(listener, definitions);
                listener.OnInitialized(store, store);
            });
        }
    }
}
