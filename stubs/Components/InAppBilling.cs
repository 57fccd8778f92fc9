// Stand-in for the Google Play billing service behind Xamarin.InAppBilling: nothing is paid unless a
// test's own call approves purchases (PlayStore.Approves); then the purchase comes back through the activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public enum PurchaseState
	{
		Purchased = 0,
		Canceled = 1
	}

	public class Product
	{
		public string ProductId { get; internal set; }

		public string Price { get; internal set; }
	}

	public class Purchase
	{
		public string ProductId { get; internal set; }

		public PurchaseState PurchaseState { get; internal set; }
	}

	// The store's side: its listing, and the purchases it holds as owned until consumed.
	internal static class PlayStore
	{
		internal static readonly Dictionary<string, string> Listing = new Dictionary<string, string> {
			{ "tekaartiskorea.coinsforsale1", "RM 3.90" }, { "tekaartiskorea.coinsforsale2", "RM 9.90" },
			{ "tekaartiskorea.coinsforsale3", "RM 19.90" }, { "tekaartiskorea.coinsforsale4", "RM 39.90" }
		};
		internal static readonly List<Purchase> Owned = new List<Purchase> ();

		// Only a test's own call sets it.
		internal static bool Approves;
	}

	public class InAppBillingServiceConnection
	{
		private readonly Activity activity;

		/// <summary>
		/// The public key is not used here, so no purchase signature is checked, whereas the
		/// library verifies each purchase with it.
		/// </summary>
		public InAppBillingServiceConnection (Activity activity, string publicKey)
		{
			this.activity = activity;
		}

		public event Action OnConnected;

		public bool Connected { get; private set; }

		public InAppBillingHandler BillingHandler { get; private set; }

		public void Connect ()
		{
			Host.Current.Post (() => {
				Connected = true;
				BillingHandler = new InAppBillingHandler (activity);
				if (OnConnected != null)
					OnConnected ();
			});
		}

		public void Disconnect ()
		{
			Connected = false;
		}
	}

	public class InAppBillingHandler
	{
		private const int purchaseRequestCode = 1001;
		private readonly Activity activity;
		private Purchase pending;

		internal InAppBillingHandler (Activity activity)
		{
			this.activity = activity;
		}

		public event Action<int, Bundle> OnGetProductsError;

		public event Action<Bundle> OnInvalidOwnedItemsBundleReturned;

		public event Action<int, string> OnProductPurchasedError;

		public event Action<int, string> OnPurchaseConsumedError;

		public event Action<string> InAppBillingProcesingError;

		public event Action<int, Purchase, string, string> OnProductPurchased;

		public Task<IList<Product>> QueryInventoryAsync (IList<string> skuList, string itemType)
		{
			return Host.Current.Background (() => (IList<Product>)skuList.Where (PlayStore.Listing.ContainsKey)
				.Select (id => new Product { ProductId = id, Price = PlayStore.Listing [id] }).ToList ());
		}

		public void BuyProduct (Product product)
		{
			if (!PlayStore.Approves) {
				Console.WriteLine ("billing: {0} not paid", product.ProductId);
				return;
			}
			pending = new Purchase { ProductId = product.ProductId, PurchaseState = PurchaseState.Purchased };
			PlayStore.Owned.Add (pending);
			Console.WriteLine ("billing: {0} paid", product.ProductId);
			Host.Current.Post (() => activity.OnActivityResult (purchaseRequestCode, Result.Ok, new Intent ("purchase")));
		}

		public bool HandleActivityResult (int requestCode, Result resultCode, Intent data)
		{
			// resultCode and data are not read here; the library takes the purchase and its
			// signature from data and reports a canceled or failed result through its error
			// events, which this stub never raises.
			if (requestCode != purchaseRequestCode || pending == null)
				return false;
			var purchase = pending;
			pending = null;
			if (OnProductPurchased != null)
				OnProductPurchased (0, purchase, "", "");
			return true;
		}

		public IList<Purchase> GetPurchases (string itemType)
		{
			return PlayStore.Owned.ToList ();
		}

		public bool ConsumePurchase (Purchase purchase)
		{
			return PlayStore.Owned.Remove (purchase);
		}
	}
}
