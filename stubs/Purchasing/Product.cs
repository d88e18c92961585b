// Stand-in for Unity IAP's products (Product, ProductDefinition, ProductMetadata, ProductCollection, PurchaseEventArgs).
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub, while in Unity IAP it is false for a product the store does
        /// not offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        // Set only on payment, which the stand-in's store never makes.
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string title, string description, string currencyCode,
            decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id)
                ?? products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
