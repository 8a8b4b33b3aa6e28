/*
 * Checks the purchase page and the Unlimited offer against an in-app billing store that answers
 * unpaid unless AnswersPaid is set. Each attempt appends a tab-separated line to purchases.txt in
 * the merge service's store folder, and that line ends with the product id and whether the
 * purchase was paid. The Settings flags HasAds and IsUnlimited are read afterwards to see what the
 * purchase changed.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Plugin.FilePicker;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Views;
using Xunit;

namespace WeltaRa.Zeta.Tests
{
    public class PurchaseTests : AppTest
    {
        /// <summary>
        /// Each call starts a new Phone and opens the side menu's Purchase entry.
        /// </summary>
        static Phone PurchasePage()
        {
            var phone = new Phone();
            phone.Do("menu");
            Tap(phone, "Purchase");
            return phone;
        }

        /// <summary>
        /// File.ReadLines throws if the file is missing and Last throws if it is empty, so this
        /// must come after at least one attempt.
        /// </summary>
        static string LastPurchaseRecord() => File.ReadLines(Path.Combine(Store, "purchases.txt")).Last();

        [Fact]
        public void PurchasePageListsTheAvailableItemsWithTheirPrices()
        {
            var screen = PurchasePage().Screen();

            Assert.Contains("You don't have any purchased items.", screen);
            // An item not yet bought shows its price and a lock icon.
            Assert.Contains("<ic_block_black_24dp> Remove Ads $0.99 <ic_lock_outline_black_24dp>", screen);
            Assert.Contains("<ic_all_inclusive_black_24dp> Unlimited Conversion $1.99 <ic_lock_outline_black_24dp>", screen);
        }

        [Fact]
        public void AnUnpaidPurchaseFailsAndIsRecordedAsFailed()
        {
            var phone = PurchasePage();

            Tap(phone, "Remove Ads");

            Assert.Contains("Failed to make the purchase", phone.Screen());
            Tap(phone, "OK");
            Assert.EndsWith("\tremoveads\tFalse", LastPurchaseRecord());
            // A failed purchase leaves ads on.
            Assert.True(Settings.HasAds);
        }

        [Fact]
        public void AddingSoonAfterAMergeAsksToBuyUnlimitedAndUnlimitedLiftsTheWait()
        {
            var phone = new Phone();
            // LastConverted set just now leaves the wait running. The screen shows 1 hours, 59
            // minutes left.
            Settings.LastConverted = DateTime.UtcNow;
            var asked = 0;
            // Counts calls to the picker. The empty answer picks nothing, so asked only shows
            // whether Add got as far as the picker.
            CrossFilePicker.AskPath = () => { asked++; return ""; };

            Tap(phone, "Add");
            Assert.IsType<ConfirmPurchase>(PopupNavigation.PopupStack.Single());
            Assert.Contains("Wait for: 1 hours, 59 minutes", phone.Screen());
            Tap(phone, "Purchase ($1.99)");
            Assert.Contains("Failed to make the purchase", phone.Screen());
            Tap(phone, "OK");
            Assert.EndsWith("\tunlimited\tFalse", LastPurchaseRecord());
            // Back closes the offer without reaching the picker, so asked stays 0.
            phone.Do("back");
            Assert.Empty(PopupNavigation.PopupStack);
            Assert.Equal(0, asked);

            Tap(phone, "Add");
            // IsUnlimited is set directly because the store answers unpaid. Purchase then closes
            // the offer and goes on to the picker.
            Settings.IsUnlimited = true;
            Tap(phone, "Purchase ($1.99)");
            Assert.Empty(PopupNavigation.PopupStack);
            Assert.Equal(1, asked);

            // With Unlimited, Add skips the offer and goes straight to the picker.
            Tap(phone, "Add");
            Assert.Empty(PopupNavigation.PopupStack);
            Assert.Equal(2, asked);
        }

        [Fact]
        public void APaidPurchaseMovesTheItemToPurchasedAndSwitchesItsSetting()
        {
            // The constructor resets the store for the next test, so this flag holds only here.
            CrossInAppBilling.AnswersPaid = true;
            var phone = PurchasePage();

            Tap(phone, "Remove Ads");
            Tap(phone, "Unlimited Conversion");

            var screen = phone.Screen();
            Assert.Contains("<ic_block_black_24dp> Remove Ads <ic_done_black_24dp>", screen);
            Assert.Contains("<ic_all_inclusive_black_24dp> Unlimited Conversion <ic_done_black_24dp>", screen);
            Assert.Contains("Congratulations! You purchased all available items.", screen);
            // Unlimited Conversion was bought second, so its record is the last line.
            Assert.EndsWith("\tunlimited\tTrue", LastPurchaseRecord());
            Assert.False(Settings.HasAds);
            Assert.True(Settings.IsUnlimited);
            // After Remove Ads, a fresh start shows no banner.
            Assert.DoesNotContain("[banner", Restart().Screen());
        }
    }
}
