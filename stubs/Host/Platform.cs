// The stand-in phone's platform: what Forms.Init and a phone's renderer do, and nothing else.
// A single-threaded main loop stands in for the phone's UI thread; ads and toasts are the phone's,
// so stand-ins print what they show.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WeltaRa.Zeta;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Renderers.AdMob;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The phone's UI thread: posted work runs one piece at a time on the thread that made it.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly int threadId = Environment.CurrentManagedThreadId;
        int timers;

        public bool OnLoop => Environment.CurrentManagedThreadId == threadId;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OnLoop)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref timers);
            Task.Delay(interval).ContinueWith(_ => Post(__ =>
            {
                try
                {
                    if (callback())
                        StartTimer(interval, callback);
                }
                finally
                {
                    Interlocked.Decrement(ref timers);
                }
            }, null));
        }

        /// <summary>Runs posted work until none has come for a moment and no timer waits, five seconds at most.</summary>
        public void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < end)
            {
                if (queue.TryTake(out var work, 600))
                    Run(work);
                else if (timers == 0)
                    return;
            }
        }

        /// <summary>Runs posted work as it comes for the given time.</summary>
        public void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            TimeSpan left;
            while ((left = end - DateTime.UtcNow) > TimeSpan.Zero)
            {
                if (queue.TryTake(out var work, left))
                    Run(work);
            }
        }

        static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                // The error is printed and the loop goes on, where an unhandled exception on a
                // phone's UI thread ends the app.
                Phone.Print($"error: {e.GetType().Name}: {e.Message}");
            }
        }
    }

    /// <summary>What Forms.Init sets up on a phone, pointed at the main loop.</summary>
    public static class Platform
    {
        static bool registered;

        public static void Init(MainLoop loop)
        {
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Color.SetAccent(Color.FromHex("#FF4081"));
            if (registered)
                return;
            registered = true;
            foreach (var name in typeof(App).Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, MemoryDeserializer>();
            DependencyService.Register<IAdMobInterstitial, Interstitial>();
            DependencyService.Register<IToastNotifier, ToastNotifier>();
        }

        sealed class PlatformServices : IPlatformServices
        {
            readonly MainLoop loop;

            public PlatformServices(MainLoop loop) => this.loop = loop;

            public bool IsInvokeRequired => !loop.OnLoop;
            /// <summary>
            /// The theme is always Light and the platform always Android, whatever the machine
            /// running the host.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
            public Ticker CreateTicker() => new TimerTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// This throws, where Forms on a phone gives the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the stand-in phone");
            public void OpenUriAction(Uri uri) => Phone.Print($"open: {uri}");
            public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
            public void QuitApplication() => Environment.Exit(0);
            /// <summary>
            /// Every native view measures 20 high and at most 100 wide, whatever it holds, where a
            /// renderer measures the real view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(Math.Min(widthConstraint, 100), 20));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }
        }

        sealed class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Empty, so the keys behind Device.Styles have no value here, unlike on a phone, where
            /// the platform fills them.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class MemoryDeserializer : IDeserializer
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();

            /// <summary>
            /// Properties live only in memory and are lost when the process ends, where a phone
            /// saves them to a file.
            /// </summary>
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(properties);

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                this.properties = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }

        /// <summary>Stand-in for the phone's full-screen ad: prints what it loads and shows.</summary>
        sealed class Interstitial : IAdMobInterstitial
        {
            public string AdUnitId { get; set; }
            public void Load() => Phone.Print($"ad: interstitial {AdUnitId} loaded");
            public void Show() => Phone.Print($"ad: interstitial {AdUnitId} shown");
        }

        /// <summary>Stand-in for the phone's toast: prints it.</summary>
        sealed class ToastNotifier : IToastNotifier
        {
            public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null)
            {
                Phone.Print($"toast: {title}: {description}");
                return Task.FromResult(true);
            }
        }
    }
}
