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
        internal static void ResetStore()
        {
            store.Purchases.Clear();
            store.AnswersPaid = false;
        }
    }

    internal sealed class StoreStandIn : IInAppBilling
    {
        static readonly InAppBillingProduct[] Catalog =
        {
            new InAppBillingProduct { ProductId = "removeads", Name = "Remove Ads", Description = "Remove the ads from the app", LocalizedPrice = "$0.99" },
            new InAppBillingProduct { ProductId = "unlimited", Name = "Unlimited Conversion", Description = "Merge without waiting between merges", LocalizedPrice = "$1.99" },
        };

        internal readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();
        internal bool AnswersPaid;

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult<IEnumerable<InAppBillingProduct>>(Catalog.Where(p => itemType == ItemType.InAppPurchase && productIds.Contains(p.ProductId)).ToList());

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            if (!AnswersPaid || Catalog.All(p => p.ProductId != productId))
                return null;

            var purchase = new InAppBillingPurchase
            {
                Id = Guid.NewGuid().ToString(),
                ProductId = productId,
                Payload = payload,
                TransactionDateUtc = DateTime.UtcNow
            };

            // The stand-in store does not sign: the signed data is the purchase record, the signature empty.
            if (verifyPurchase != null && !await verifyPurchase.VerifyPurchase(JsonConvert.SerializeObject(purchase), string.Empty, productId, purchase.Id))
                return null;

            Purchases.Add(purchase);
            return purchase;
        }
    }
}
