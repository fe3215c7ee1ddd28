// Stand-in for the billing SDK (UnityEngine.Purchasing). There is no store: initialisation answers
// with the products that were added, every purchase answers unpaid (PaymentDeclined), and a restore
// answers false. Nothing here calls ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedTitle, localizedDescription, isoCurrencyCode, localizedPriceString;
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true here; Unity IAP reports whether the store offers the product.
		/// </summary>
		public bool availableToPurchase => true;
		public string receipt { get; set; }

		public Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Title, description and price are made up from the definition, with a fixed USD 0.99
			// for every product, where Unity IAP takes them from the store.
			metadata = new ProductMetadata { localizedTitle = definition.id, localizedDescription = definition.type.ToString(), isoCurrencyCode = "USD", localizedPrice = 0.99m, localizedPriceString = "$0.99" };
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; }

		public ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder.products.Select(p => new Product(p)));
			Engine.Answer(() => listener.OnInitialized(store, store));
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;

		public ProductCollection products { get; }

		public Store(IStoreListener listener, IEnumerable<Product> products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		public void InitiatePurchase(string productId)
		{
			Debug.Log("Store: purchase of " + productId + " asked");
			Product product = products.all.First(p => p.definition.id == productId);
			Engine.Answer(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}

		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

		public void RestoreTransactions(Action<bool> callback) => Engine.Answer(() => callback(false));
	}
}
