using Xamarin.Forms;

namespace WeltaRa.Zeta
{
    public class Constants
    {
        public static string AppTitle = "PDF Merge";
        public static string Author = "Weltara Inc.";

        public const int DelayTime = 2;

        public class ServiceUrl
        {
            public const string UploadFileUrl = "http://www.mergeservice.example/Micro/UploadFile?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&isPurchased={6}";
            public const string DownloadFileUrl = "http://www.mergeservice.example/Micro/DownloadFile?fileName={0}";
            public const string MergeFileUrl = "http://www.mergeservice.example/Micro/MergePdf?files={0}";
            public const string InsertPurchaseUrl = "http://www.mergeservice.example/Micro/InsertPurchase?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&item={6}&status={7}";
        };

        public class AppInfo
        {
#if !UNIT_TEST
            public static string AndroidUrl => $"https://play.google.com/store/apps/details?id={DependencyService.Get<Interfaces.IDevice>().PackageName}";
#endif

            public static string iOSUrl => string.Empty;
            public static string AndroidPublisherUrl => "https://play.google.com/store/apps/developer?id=Weltara Inc.";
            public static string iOSPublisherUrl => "";
        };

        public class MessageKeys
        {
            public const string Purchased = "Purchased";
        }
    }
}
