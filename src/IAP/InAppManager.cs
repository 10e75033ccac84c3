/*
 * Sets up Unity IAP with seven consumable currency packs and one non-consumable ad-removal
 * product, then records each completed purchase in PlayerPrefs. Start calls InitializePurchasing,
 * which registers the products and passes this object to UnityPurchasing as its listener.
 * OnInitialized then stores the controller and extensions. BuyProductID and RestorePurchases
 * depend on these, so until initialization finishes they only log and return.
 */
using UnityEngine;
using UnityEngine.Purchasing;


namespace IAP
{
    public class InAppManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Stays null until OnInitialized runs, and serves as the readiness flag for every public
        /// entry point.
        /// </summary>
        IStoreController storeController;
        IExtensionProvider storeExtensions;

    
        public const string pgold2000 = "coins15k";
        public const string pgold5000 = "coins50k";
        public const string pgold15000 = "coins200k";


        public const string pgem20 = "gem120";
        public const string pgem50 = "gem500";
        public const string pgem500 = "gem1500";
        public const string pgem5000 = "gem5000";
    

        public const string pNoAds = "gp_no_ads";


        void Start()
        {
            InitializePurchasing();
        }


        public void InitializePurchasing()
        {
            if (storeController != null)
                return;
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in new string[] { pgold2000, pgold5000, pgold15000, pgem20, pgem50, pgem500, pgem5000 })
                builder.AddProduct(id, ProductType.Consumable);
            builder.AddProduct(pNoAds, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
        }

    
        public void BuyProductID(string productId)
        {
            if (storeController == null)
            {
                Debug.Log("BuyProductID " + productId + ": the store is not ready");
                return;
            }
            // WithID yields null for an id that was not registered in InitializePurchasing, which
            // leads to the else branch.
            Product product = storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
                storeController.InitiatePurchase(product);
            else
                Debug.Log("BuyProductID " + productId + ": no such product to buy");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Product ids are matched against the constants; an id with no case credits nothing.
            switch (args.purchasedProduct.definition.id)
            {
                case pgold2000: Add("gold", 15000); break;
                case pgold5000: Add("gold", 50000); break;
                case pgold15000: Add("gold", 200000); break;
                case pgem20: Add("gem", 120); break;
                case pgem50: Add("gem", 500); break;
                case pgem500: Add("gem", 1500); break;
                case pgem5000: Add("gem", 5000); break;
                // Setting the flag again on a repeated delivery leaves it at 1, so nothing
                // accumulates.
                case pNoAds: PlayerPrefs.SetInt("noads", 1); break;
            }
            // Complete tells the store the transaction is finished, including for unmatched ids.
            return PurchaseProcessingResult.Complete;
        }

        void Add(string key, int amount)
        {
            // GetInt returns 0 for a missing key, so a first coins15k purchase sets gold to 15000
            // and a second raises it to 30000.
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + amount);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
        }




        public void RestorePurchases()
        {
            if (storeController == null)
            {
                Debug.Log("RestorePurchases: the store is not ready");
                return;
            }
            // The callback only logs the result flag.
            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("RestorePurchases: " + result));
        }


    }
}
