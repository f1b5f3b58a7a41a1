// Stand-in for Xamarin.Forms' Android platform services (IPlatformServices, ISystemResourcesProvider, DeviceInfo),
// headless: a phone running Android whose main thread is the MainLoop.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// The theme is fixed to Light in this stub, whereas Xamarin.Forms on Android follows the
        /// device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's text sizes (sp) for the named sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>Nothing is drawn headless, so a native view takes no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        /// <summary>
        /// The cancellation token is ignored in this stub, whereas Xamarin.Forms on Android passes
        /// it to the HTTP request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            s_http.GetStreamAsync(uri);

        /// <summary>
        /// This stub throws, whereas Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("This headless device has no isolated storage.");

        /// <summary>
        /// This stub only logs the address to the console, whereas Xamarin.Forms on Android starts
        /// a view intent for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[Device] open " + uri);

        public void QuitApplication() => MainLoop.Quit();

        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);

        class LoopTicker : Ticker
        {
            int _generation;

            protected override void EnableTimer()
            {
                var generation = ++_generation;
                MainLoop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (generation != _generation)
                        return false;
                    SendSignals();
                    return generation == _generation;
                });
            }

            protected override void DisableTimer() => _generation++;
        }
    }

    /// <summary>The device styles (Device.Styles keys) that an Android phone supplies.</summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var services = Device.PlatformServices;
            Style TextStyle(NamedSize size) => new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = services.GetNamedSize(size, typeof(Label), false) } }
            };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small),
            };
        }
    }

    /// <summary>A phone screen of 1080 x 1920 pixels at 2.625 pixels per unit, held upright.</summary>
    public class AndroidDeviceInfo : DeviceInfo
    {
        const double Density = 2.625;

        /// <summary>
        /// The screen size is fixed in this stub, whereas Xamarin.Forms on Android reads it from
        /// the display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / Density, 1920 / Density);

        public override double ScalingFactor => Density;
    }
}
