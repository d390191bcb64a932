// Stand-in for Unity IAP (the billing service). It answers unpaid: no purchase ever succeeds here.
// The products' titles, descriptions, prices and currencies come from the store listing that the
// program ships, Resources/ProductCatalog (a CSV: id, title, description, price, currency).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum FakeStoreUIMode { StandardUser }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	/// <summary>Why a purchase did not happen: the stand-in never takes a payment.</summary>
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	/// <summary>A product's identifiers in particular stores.</summary>
	[Serializable]
	public class IDs : Dictionary<string, string> { }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "";
		public string localizedTitle = "";
		public string localizedDescription = "";
		public string isoCurrencyCode = "";
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> m_products;
		internal ProductCollection(List<Product> products) { m_products = products; }
		public Product[] all { get { return m_products.ToArray(); } }
		public Product WithID(string id) { return m_products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IStoreConfiguration { }
	public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }
	public interface IAmazonConfiguration : IStoreConfiguration { void WriteSandboxJSON(HashSet<ProductDefinition> products); }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
		public FakeStoreUIMode useFakeStoreUIMode;
		public static StandardPurchasingModule Instance() { return s_instance; }
	}

	public class ConfigurationBuilder
	{
		class Settings : IMicrosoftConfiguration, IAmazonConfiguration
		{
			public bool useMockBillingSystem { get; set; }
			public HashSet<ProductDefinition> SandboxProducts { get; private set; }
			public void WriteSandboxJSON(HashSet<ProductDefinition> products) { SandboxProducts = products; }
		}

		readonly Settings m_settings = new Settings();
		public HashSet<ProductDefinition> products { get; private set; }

		ConfigurationBuilder() { products = new HashSet<ProductDefinition>(); }
		/// <summary>
		/// The modules are ignored and each call gives a fresh builder; in Unity IAP the modules
		/// supply the stores that the builder configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		/// <summary>
		/// One settings object serves as both the Microsoft and the Amazon configuration, and
		/// nothing reads it; any other type throws InvalidCastException.
		/// </summary>
		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)m_settings; }
		/// <summary>
		/// The store IDs are ignored here; in Unity IAP they map the product to its identifier in
		/// each store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener Listener;
			public ProductCollection products { get; set; }

			/// <summary>No payment ever happens here: every purchase is declined.</summary>
			public void InitiatePurchase(string productId)
			{
				// Never reaches ProcessPurchase, which Unity IAP calls for a completed purchase;
				// an unknown id is dropped without any callback.
				Product p = products.WithID(productId);
				if (p == null) return;
				Debug.Log("Billing: payment for " + productId + " did not happen");
				Listener.OnPurchaseFailed(p, p.availableToPurchase ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
			}

			public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
			/// <summary>
			/// The callback is dropped here, so no purchase is ever reported as deferred.
			/// </summary>
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("Billing: no purchases to restore");
				callback(true);
			}
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Dictionary<string, string[]> catalog = ReadCatalog();
			var list = new List<Product>();
			foreach (ProductDefinition d in builder.products)
			{
				string[] row;
				bool listed = catalog.TryGetValue(d.id, out row);
				var metadata = new ProductMetadata();
				if (listed)
				{
					metadata.localizedTitle = row[1];
					metadata.localizedDescription = row[2];
					metadata.localizedPrice = decimal.Parse(row[3], CultureInfo.InvariantCulture);
					metadata.isoCurrencyCode = row[4];
					metadata.localizedPriceString = FormatPrice(metadata.localizedPrice, metadata.isoCurrencyCode);
				}
				list.Add(new Product { definition = d, metadata = metadata, availableToPurchase = listed, receipt = "" });
			}
			var store = new Store { Listener = listener, products = new ProductCollection(list) };
			// The listener is called before Initialize returns, whereas Unity IAP answers later,
			// once the store has replied.
			listener.OnInitialized(store, store);
		}

		static Dictionary<string, string[]> ReadCatalog()
		{
			var catalog = new Dictionary<string, string[]>();
			TextAsset file = Resources.Load<TextAsset>("ProductCatalog");
			if (file == null) return catalog;
			foreach (string line in file.text.Split('\n').Skip(1))
			{
				string[] cells = line.Trim().Split(',');
				if (cells.Length == 5) catalog[cells[0]] = cells;
			}
			return catalog;
		}

		/// <summary>With the currency's own symbol, as a culture that uses it writes it.</summary>
		static string FormatPrice(decimal price, string currency)
		{
			CultureInfo culture = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
				.OrderBy(c => c.Name.StartsWith("en-") ? 0 : 1)
				.FirstOrDefault(c => { try { return new RegionInfo(c.Name).ISOCurrencySymbol == currency; } catch (ArgumentException) { return false; } });
			return culture != null ? price.ToString("C", culture) : price.ToString("0.00", CultureInfo.InvariantCulture) + " " + currency;
		}
	}
}
