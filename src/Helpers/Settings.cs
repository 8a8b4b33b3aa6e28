/*
 * Exposes app preferences as static properties backed by the cross-platform settings store. Each
 * getter reads its key with a fallback default, and each setter writes the value straight back, so
 * changes persist with no separate save step. FileList stores and returns raw JSON text, not a
 * list.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Resolved from CrossSettings.Current on every access rather than cached in a field.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        #region Setting Constants

        /// <summary>
        /// Storage key names; renaming one makes previously saved values unreachable, so their
        /// getters fall back to defaults.
        /// </summary>
        private const string FileListKey = "filelist";
        private const string OrderByKey = "orderby";
        private const string HasAdsKey = "hasads";
        private const string UnlimitedKey = "unlimited";
        private const string LastConvertedKey = "lastconverted";
        private const string LastShowRateAppKey = "lastshowrateapp";
        private const string AppOpenCountKey = "appopencount";
        private const string CanShowRateAppKey = "canshowrateapp";

        #endregion Setting Constants

        #region Defaults

        /// <summary>
        /// The list default is only used in serialized form, so an unsaved file list reads back as
        /// the JSON text "[]".
        /// </summary>
        private static readonly List<FileItem> FileListDefault = new List<FileItem>();
        private static readonly int OrderByDefault = 0;
        /// <summary>
        /// Ads stay on and unlimited conversion stays off until a stored value says otherwise;
        /// IAPHelper.LoadPurchased writes these when it finds matching purchases.
        /// </summary>
        private static readonly bool HasAdsDefault = true;
        private static readonly bool UnlimitedDefault = false;
        /// <summary>
        /// Unset timestamps read as DateTime.MinValue, which sorts before any real time.
        /// </summary>
        private static readonly DateTime LastConvertedDefault = DateTime.MinValue;
        private static readonly DateTime LastShowRateAppDefault = DateTime.MinValue;
        private static readonly int AppOpenCountDefault = 0;
        private static readonly bool CanShowRateAppDefault = true;

        #endregion Defaults

        public static string FileList
        {
            // The default JSON is serialized on every read, even when a stored value exists,
            // because the argument is evaluated before the lookup.
            get => AppSettings.GetValueOrDefault(FileListKey, JsonConvert.SerializeObject(FileListDefault));
            set => AppSettings.AddOrUpdateValue(FileListKey, value);
        }

        public static int OrderBy
        {
            get => AppSettings.GetValueOrDefault(OrderByKey, OrderByDefault);
            set => AppSettings.AddOrUpdateValue(OrderByKey, value);
        }

        public static bool HasAds
        {
            get => AppSettings.GetValueOrDefault(HasAdsKey, HasAdsDefault);
            set => AppSettings.AddOrUpdateValue(HasAdsKey, value);
        }

        public static bool IsUnlimited
        {
            get => AppSettings.GetValueOrDefault(UnlimitedKey, UnlimitedDefault);
            set => AppSettings.AddOrUpdateValue(UnlimitedKey, value);
        }

        public static DateTime LastConverted
        {
            get => AppSettings.GetValueOrDefault(LastConvertedKey, LastConvertedDefault);
            set => AppSettings.AddOrUpdateValue(LastConvertedKey, value);
        }

        public static DateTime LastShowRateApp
        {
            get => AppSettings.GetValueOrDefault(LastShowRateAppKey, LastShowRateAppDefault);
            set => AppSettings.AddOrUpdateValue(LastShowRateAppKey, value);
        }

        public static int AppOpenCount
        {
            get => AppSettings.GetValueOrDefault(AppOpenCountKey, AppOpenCountDefault);
            set => AppSettings.AddOrUpdateValue(AppOpenCountKey, value);
        }

        public static bool CanShowRateApp
        {
            get => AppSettings.GetValueOrDefault(CanShowRateAppKey, CanShowRateAppDefault);
            set => AppSettings.AddOrUpdateValue(CanShowRateAppKey, value);
        }
    }
}
