// Stand-in for Unity's in-app purchasing (UnityEngine.Purchasing): only what InAppManager calls.
// The store answers unpaid: every purchase fails as declined and a restore finds nothing.
// Only a test's own call (the internal UnityPurchasing.pays) makes it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}
	public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }
	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

	public class ProductDefinition { public string id; }
	public class Product { public ProductDefinition definition; public bool availableToPurchase = true; }
	public class PurchaseEventArgs { public Product purchasedProduct; }
	public class ProductCollection {
		internal List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}
	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }

	public class ConfigurationBuilder {
		internal ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.all.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing {
		internal static bool pays;
		/// <summary>
		/// Calls OnInitialized before Initialize returns; Unity's initialization is asynchronous
		/// and may fail.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			Store store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized(store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		internal IStoreListener listener;
		public ProductCollection products { get; set; }
		public void InitiatePurchase(Product product) {
			if (UnityPurchasing.pays) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}
		public T GetExtension<T>() { return (T)(object)this; }
		/// <summary>
		/// Calls back at once with true; Unity's restore answers later after asking the store.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) { callback(true); }
	}
}
