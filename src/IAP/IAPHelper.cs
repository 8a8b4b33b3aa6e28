/*
 * Loads in-app product details and the user's past purchases from the store, caches them in static
 * properties and turns owned purchases into stored Settings flags. EnsureDataLoaded runs
 * LoadProducts and then LoadPurchased only while either product lacks a ProductId. Each load opens
 * its own store connection and disconnects in finally, and the awaits keep the two connections
 * from overlapping. Failures show a toast instead of throwing.
 */
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeltaRa.Zeta.Helpers;

namespace WeltaRa.Zeta.IAP
{
    /// <summary>
    /// Store product ids; ConversionItem.ProductId and both load methods compare against these.
    /// </summary>
    public class IAPConstants
    {
        public static string RemoveAds = "removeads";
        public static string UnlimitedConversion = "unlimited";
    }

    public static class IAPHelper
    {
        /// <summary>
        /// These start as empty objects so they can be read before any load; LoadPurchased may
        /// replace the list with null when the store returns none.
        /// </summary>
        public static List<InAppBillingPurchase> PurchasedProducts { get; set; } = new List<InAppBillingPurchase>();
        public static InAppBillingProduct RemoveAds { get; set; } = new InAppBillingProduct();
        public static InAppBillingProduct UnlimitedConversion { get; set; } = new InAppBillingProduct();

        public static async Task EnsureDataLoaded()
        {
            // The null-conditional checks treat a null product like an empty id, so loading
            // repeats on later calls while either id stays null or empty.
            if (string.IsNullOrEmpty(RemoveAds?.ProductId) ||
                string.IsNullOrEmpty(UnlimitedConversion?.ProductId))
            {
                await LoadProducts();
                await LoadPurchased();
            }
        }

        public static async Task LoadPurchased()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (connected)
                {
                    var products = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase, new IAPVerify());
                    // products?.ToList() turns a null store result into a null list, which the
                    // next check guards against.
                    PurchasedProducts = products?.ToList();
                    if (PurchasedProducts != null)
                    {
                        // This method only moves the flags toward the purchased state; an item
                        // absent from the list leaves the stored value as it was.
                        if (PurchasedProducts.Any(p => p.ProductId == IAPConstants.UnlimitedConversion))
                        {
                            Settings.IsUnlimited = true;
                        }
                        if (PurchasedProducts.Any(p => p.ProductId == IAPConstants.RemoveAds))
                        {
                            Settings.HasAds = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                "Error occurred while retrieving purchased items. Check you connection and try again.".ToToast();
            }
            finally
            {
                try
                {
                    // Disconnect runs even after a failed connect or query, and its own errors are
                    // discarded so they cannot replace the earlier outcome.
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static async Task LoadProducts()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (connected)
                {
                    var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, IAPConstants.RemoveAds, IAPConstants.UnlimitedConversion);
                    if (products != null)
                    {
                        // A product missing from the result falls back to a new
                        // InAppBillingProduct instead of null.
                        UnlimitedConversion = products.FirstOrDefault(p => p.ProductId == IAPConstants.UnlimitedConversion) ?? new InAppBillingProduct();
                        RemoveAds = products.FirstOrDefault(p => p.ProductId == IAPConstants.RemoveAds) ?? new InAppBillingProduct();
                    }
                    else
                    {
                        UnlimitedConversion = new InAppBillingProduct();
                        RemoveAds = new InAppBillingProduct();
                    }
                }
            }
            catch (Exception ex)
            {
                "Error occurred while retrieving purchased items. Check you connection and try again.".ToToast();
            }
            finally
            {
                try
                {
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
