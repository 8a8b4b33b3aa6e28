/*
 * Describes a purchasable upgrade for display. Type picks the name, icon and store product id, and
 * Status picks the lock or done icon and its color.
 */
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.IAP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Models
{
    public enum ConversionType
    {
        Unlimited, RemoveAds
    }

    public enum ConversionStatus
    {
        Locked, Unlocked
    }

    public class ConversionItem : BaseDataObject
    {
        /// <summary>
        /// Every derived property tests only for Unlimited, so any other Type value is shown and
        /// priced as RemoveAds.
        /// </summary>
        public string Name => Type == ConversionType.Unlimited ? "Unlimited Conversion" : "Remove Ads";
        public string Icon => Type == ConversionType.Unlimited ? "ic_all_inclusive_black_24dp" : "ic_block_black_24dp";
        public ConversionType Type { get; set; }
        public ConversionStatus Status { get; set; }
        public string StatusIcon => Status == ConversionStatus.Unlocked ? "ic_done_black_24dp" : "ic_lock_outline_black_24dp";
        public Color StatusColor => Status == ConversionStatus.Unlocked ? ColorEx.Primary : Color.Red;
        public string ProductId => Type == ConversionType.Unlimited ? IAPConstants.UnlimitedConversion : IAPConstants.RemoveAds;
        public string Price { get; set; }
    }
}
