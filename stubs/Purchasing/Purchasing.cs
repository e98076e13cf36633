// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), a billing service, so a plain one that
// answers unpaid: the store starts at once with every registered product (no price known: 0, ""), and
// InitiatePurchase reports the payment declined to the listener's OnPurchaseFailed.
// Test hook: StoreController.succeedNextPurchaseForTest = true (only a test sets it) makes the next
// InitiatePurchase hand the product, with a receipt, to the listener's ProcessPurchase instead.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string localizedPriceString = "";
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt;
	}

	public class ProductCollection
	{
		internal readonly List<Product> mAll = new List<Product>();

		public Product WithID(string pId)
		{
			return mAll.Find(p => p.definition.id == pId);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product pProduct);
		void ConfirmPendingPurchase(Product pProduct);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> mProducts = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule pModule)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string pId, ProductType pType)
		{
			mProducts.Add(new ProductDefinition { id = pId, storeSpecificId = pId });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener pListener, ConfigurationBuilder pBuilder)
		{
			StoreController lController = new StoreController(pListener);
			foreach (ProductDefinition lDefinition in pBuilder.mProducts)
			{
				lController.products.mAll.Add(new Product { definition = lDefinition });
			}
			pListener.OnInitialized(lController, new StoreController.Extensions());
		}
	}

	public class StoreController : IStoreController
	{
		/// Test hook, set only by a test: the next purchase is paid (then it resets to false).
		public static bool succeedNextPurchaseForTest;

		internal class Extensions : IExtensionProvider
		{
		}

		private readonly IStoreListener mListener;

		public ProductCollection products { get; } = new ProductCollection();

		internal StoreController(IStoreListener pListener)
		{
			mListener = pListener;
		}

		public void InitiatePurchase(Product pProduct)
		{
			if (succeedNextPurchaseForTest)
			{
				succeedNextPurchaseForTest = false;
				pProduct.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"test\",\"Payload\":\"\"}";
				mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = pProduct });
				return;
			}
			mListener.OnPurchaseFailed(pProduct, PurchaseFailureReason.PaymentDeclined);
		}

		public void ConfirmPendingPurchase(Product pProduct)
		{
		}
	}
}
