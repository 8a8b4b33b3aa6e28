// Stands in for Plugin.InAppBilling: a stand-in for the phone's in-app billing plugin (the store).
// The store sells the app's two products. Connecting succeeds, the purchases list starts empty and a
// purchase answers unpaid (null): no person can pay here. Only a test, through the internal
// AnswersPaid switch, can make the store answer paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string Payload { get; set; }
        public DateTime TransactionDateUtc { get; set; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);
    }
}

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        static readonly StoreStandIn store = new StoreStandIn();

        public static IInAppBilling Current => store;

        /// <summary>Tests only: when true, PurchaseAsync completes the purchase as if paid.</summary>
        internal static bool AnswersPaid
        {
            get => store.AnswersPaid;
            set => store.AnswersPaid = value;
        }

        /// <summary>Tests only: forget all purchases and answer unpaid again.</summary>
        internal static void ResetStore() => store.Reset();
    }

    internal sealed class StoreStandIn : IInAppBilling
    {
        sealed class Product
        {
            public string Id, Name, Description, Price;
            public ItemType Type;
        }

        static readonly Product[] Catalog =
        {
            new Product { Id = "removeads", Name = "Remove Ads", Description = "Remove the ads from the app",
                          Price = "$0.99", Type = ItemType.InAppPurchase },
            new Product { Id = "unlimited", Name = "Unlimited Conversion", Description = "Merge without waiting between merges",
                          Price = "$1.99", Type = ItemType.InAppPurchase },
        };

        readonly object gate = new object();
        readonly List<(InAppBillingPurchase Purchase, ItemType Type)> purchases = new List<(InAppBillingPurchase, ItemType)>();
        volatile bool answersPaid;

        internal bool AnswersPaid
        {
            get => answersPaid;
            set => answersPaid = value;
        }

        internal void Reset()
        {
            lock (gate) purchases.Clear();
            answersPaid = false;
        }

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var found = (productIds ?? new string[0])
                .Select(id => Catalog.FirstOrDefault(p => p.Id == id && p.Type == itemType))
                .Where(p => p != null)
                .Distinct()
                .Select(p => new InAppBillingProduct
                {
                    ProductId = p.Id,
                    Name = p.Name,
                    Description = p.Description,
                    LocalizedPrice = p.Price
                })
                .ToList();
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(found);
        }

        public async Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            List<InAppBillingPurchase> owned;
            lock (gate)
                owned = purchases.Where(p => p.Type == itemType).Select(p => Copy(p.Purchase)).ToList();

            if (verifyPurchase == null)
                return owned;

            // As the phone's plugin does, purchases that fail verification are left out.
            var verified = new List<InAppBillingPurchase>();
            foreach (var purchase in owned)
                if (await Verify(verifyPurchase, purchase))
                    verified.Add(purchase);
            return verified;
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            var product = Catalog.FirstOrDefault(p => p.Id == productId && p.Type == itemType);
            if (product == null || !answersPaid)
                return null;

            var purchase = new InAppBillingPurchase
            {
                Id = Guid.NewGuid().ToString(),
                ProductId = product.Id,
                Payload = payload,
                TransactionDateUtc = DateTime.UtcNow
            };

            if (verifyPurchase != null && !await Verify(verifyPurchase, purchase))
                return null;

            lock (gate)
                purchases.Add((purchase, itemType));
            return Copy(purchase);
        }

        // The stand-in store does not sign: the signed data is the purchase record, the signature empty.
        static Task<bool> Verify(IInAppBillingVerifyPurchase verifier, InAppBillingPurchase purchase) =>
            verifier.VerifyPurchase(JsonConvert.SerializeObject(purchase), string.Empty, purchase.ProductId, purchase.Id);

        static InAppBillingPurchase Copy(InAppBillingPurchase p) => new InAppBillingPurchase
        {
            Id = p.Id,
            ProductId = p.ProductId,
            Payload = p.Payload,
            TransactionDateUtc = p.TransactionDateUtc
        };
    }
}
