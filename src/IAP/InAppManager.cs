using UnityEngine;


namespace IAP
{
    public class InAppManager : MonoBehaviour
    {

    
        /// <summary>
        /// Public const strings are copied into calling code at compile time, so other assemblies
        /// must be rebuilt after an identifier changes.
        /// </summary>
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
      
        }


        public void InitializePurchasing()
        {
        
        }

    
        public void BuyProductID(string productId)
        {
        
       
        }




        public void RestorePurchases()
        {
        
        }


    }
}
