/*
 * Supplies the side menu. LoadMenuItemsCommand fills MenuItems with four fixed entries for home,
 * purchase, explore and rate, each with an icon, a MasterItemEnum tag and a title. VersionName
 * gives the app version text shown in the menu.
 */
using System;
using System.Collections.Generic;
using MvvmHelpers;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using Xamarin.Forms;

namespace WeltaRa.Zeta.ViewModels
{
    public class MasterViewModel : BaseNavigationViewModel
    {
        public Command LoadMenuItemsCommand { get; set; }
        public ObservableRangeCollection<MasterItem> MenuItems { get; } = new ObservableRangeCollection<MasterItem>();
        /// <summary>
        /// This is read once when the view model is built, from the platform's IDevice service; for
        /// example, a VersionName of 1.2 gives "Version 1.2".
        /// </summary>
        public string VersionName { get; } = $"Version {DependencyService.Get<IDevice>().VersionName}";

        public MasterViewModel()
        {
            LoadMenuItemsCommand = new Command(ExecuteLoadMenuItemsCommand);
        }

        void ExecuteLoadMenuItemsCommand()
        {
            // A call made while a load is already running returns at once, so the list is not
            // rebuilt twice.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                var menuItems = new List<MasterItem>()
                {
                    new MasterItem
                    {
                        Icon = "ic_home_black_24dp",
                        Name = MasterItemEnum.Home,
                        Text = "All Files"
                    },
                    new MasterItem
                    {
                        Icon = "ic_shopping_cart_black_24dp",
                        Name = MasterItemEnum.Purchase,
                        Text = "Purchase"
                    },
                    new MasterItem
                    {
                        Icon = "ic_explore_black_24dp",
                        Name = MasterItemEnum.Explore,
                        Text = "Explore apps"
                    },
                    new MasterItem
                    {
                        Icon = "ic_star_black_24dp",
                        Name = MasterItemEnum.Rate,
                        Text = "Rate us"
                    }
                };

                // ReplaceRange swaps the whole list in one step, so running the command again
                // still leaves four entries, not eight.
                MenuItems.ReplaceRange(menuItems);
            }
            catch (Exception)
            {
                // Unable to load menu
            }
            finally
            {
                // This runs even when building the list fails, so later calls are not blocked by a
                // stuck busy flag.
                IsBusy = false;
            }
        }
    }
}
