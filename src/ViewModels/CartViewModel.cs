/*
 * Builds the two lists on the purchase screen from in-app purchase data: products already bought
 * and products still for sale. LoadProducts waits for IAPHelper to load, then turns the purchased
 * unlimited-conversion and ad-removal ids into unlocked items. It then offers, as locked items
 * with their store price, only those of the two products not yet bought. InsertPurchase passes a
 * purchase record to the microservice and returns its string reply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using WeltaRa.Zeta.IAP;
using WeltaRa.Zeta.Models;
using Xamarin.Forms;

namespace WeltaRa.Zeta.ViewModels
{
    public class CartViewModel : BaseNavigationViewModel
    {
        public ObservableRangeCollection<ConversionItem> AvailableProducts { get; set; }
        public ObservableRangeCollection<ConversionItem> PurchasedProducts { get; set; }

        public CartViewModel()
        {
            AvailableProducts = new ObservableRangeCollection<ConversionItem>();
            PurchasedProducts = new ObservableRangeCollection<ConversionItem>();
        }

        public async Task LoadProducts()
        {
            IsBusy = true;

            await IAPHelper.EnsureDataLoaded();

            // These are the ids of all purchased products, used below to decide which of the two
            // products still need to be offered.
            var productIds = IAPHelper.PurchasedProducts.Select(p => p.ProductId).ToList();

            // Only the two known product ids appear as purchased, and any other purchased id is
            // skipped. For example, if only ad removal was bought, this yields one unlocked
            // RemoveAds item, and the available list below holds just Unlimited.
            var products = IAPHelper.PurchasedProducts
                .Where(p => p.ProductId == IAPConstants.UnlimitedConversion || p.ProductId == IAPConstants.RemoveAds)
                .Select(p => new ConversionItem
                {
                    Type = p.ProductId == IAPConstants.UnlimitedConversion ? ConversionType.Unlimited : ConversionType.RemoveAds,
                    Status = ConversionStatus.Unlocked,
                })
                .ToList();

            PurchasedProducts.ReplaceRange(products);

            var availProducts = new List<ConversionItem>();

            if (!productIds.Contains(IAPConstants.RemoveAds))
            {
                // A missing localized price becomes an empty string, so the bound label never gets
                // null; the item stays Locked because it has not been bought.
                var removeAds = new ConversionItem
                {
                    Type = ConversionType.RemoveAds,
                    Price = IAPHelper.RemoveAds.LocalizedPrice ?? string.Empty,
                    Status = ConversionStatus.Locked,
                };

                availProducts.Add(removeAds);
            }

            if (!productIds.Contains(IAPConstants.UnlimitedConversion))
            {
                var unlimited = new ConversionItem
                {
                    Type = ConversionType.Unlimited,
                    Price = IAPHelper.UnlimitedConversion.LocalizedPrice ?? string.Empty,
                    Status = ConversionStatus.Locked,
                };

                availProducts.Add(unlimited);
            }

            AvailableProducts.ReplaceRange(availProducts);

            IsBusy = false;
        }

        /// <summary>
        /// Every argument defaults to an empty string or false, so callers pass only what they
        /// have, and the microservice reply is returned unchanged.
        /// </summary>
        public async Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false)
        {
            var data = await _microService.InsertPurchase(platform, deviceId, model, version, appName, appVersion, item, status);

            return data;
        }
    }
}
