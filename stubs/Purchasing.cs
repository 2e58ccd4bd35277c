// Stand-in for Unity IAP and the app store's billing: the products of the catalogue in
// Resources/IAPProductCatalog.json, and IAPButton. The store answers unpaid: every purchase fails
// with PaymentDeclined unless a test's own call sets IAPButtonStoreManager.Instance.Paid.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class ProductDefinition { public string id; }
    public class ProductMetadata { public string localizedTitle; public string localizedPriceString; }
    public class Product { public ProductDefinition definition; public ProductMetadata metadata; }

    public class IAPButton : MonoBehaviour
    {
        [System.Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [System.Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();
        public Text priceText;

        void Start()
        {
            var button = GetComponent<Button>();
            if (button) button.onClick.AddListener(() => IAPButtonStoreManager.Instance.Purchase(productId));
        }

        // Only enabled buttons hear how a purchase of their product ends.
        void OnEnable()
        {
            IAPButtonStoreManager.Instance.buttons.Add(this);
            var product = IAPButtonStoreManager.Instance.GetProduct(productId);
            // The price shown comes from the catalogue file's price field, while Unity IAP shows
            // the store's localized price once the store has initialized.
            if (priceText && product != null) priceText.text = product.metadata.localizedPriceString;
        }

        void OnDisable() => IAPButtonStoreManager.Instance.buttons.Remove(this);

        public class IAPButtonStoreManager
        {
            public static IAPButtonStoreManager Instance { get; } = new IAPButtonStoreManager();

            internal readonly List<IAPButton> buttons = new List<IAPButton>();
            Dictionary<string, Product> _products;

            /// <summary>Whether the store takes the payment; only a test's own call sets it.</summary>
            public bool Paid { get; set; }

            public Product GetProduct(string productID)
            {
                if (_products == null)
                {
                    var file = Path.Combine(Application.dataPath, "Resources", "IAPProductCatalog.json");
                    using var doc = JsonDocument.Parse(File.ReadAllText(file));
                    _products = doc.RootElement.GetProperty("products").EnumerateArray().ToDictionary(p => p.GetProperty("id").GetString(), p => new Product
                    {
                        definition = new ProductDefinition { id = p.GetProperty("id").GetString() },
                        metadata = new ProductMetadata { localizedTitle = p.GetProperty("title").GetString(), localizedPriceString = p.GetProperty("price").GetString() }
                    });
                }
                return productID != null && _products.TryGetValue(productID, out var product) ? product : null;
            }

            internal void Purchase(string productID)
            {
                var product = GetProduct(productID);
                Debug.Log("[Store] purchase " + productID + (product == null ? ": unknown product" : Paid ? ": paid" : ": payment declined"));
                foreach (var b in buttons.Where(b => b.productId == productID).ToList())
                {
                    if (product != null && Paid) b.onPurchaseComplete.Invoke(product);
                    else b.onPurchaseFailed.Invoke(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
