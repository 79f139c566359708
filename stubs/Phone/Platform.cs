// Stands in for the Forms Android platform (Forms.Init) and the services a phone head provides:
// platform services, screen info, system styles, the store behind Application.Properties, toasts,
// closing the app, the camera/gallery, connectivity and the device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PelmeLin.Services;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelmeLin.Phone
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly Phone phone;

        public PlatformServices(Phone phone) => this.phone = phone;
        public bool IsInvokeRequired => !phone.Loop.OnLoop;
        /// <summary>
        /// RequestedTheme is always Light here, whatever the device is set to; the Android platform
        /// reads the theme from the system's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => phone.Loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new PhoneTicker(phone);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStore();
        /// <summary>
        /// This only notes the address, where the Android platform starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => phone.Note("opened launcher: " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => phone.StartTimer(interval, callback);
        public void QuitApplication() => phone.Close();
        /// <summary>
        /// Every view measures 100 by 40 here, whatever the constraints, where Android measures the
        /// native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>Drives Forms animations from the loop, about 60 times a second while any run.</summary>
    internal sealed class PhoneTicker : Ticker
    {
        private readonly Phone phone;
        private Timer timer;

        public PhoneTicker(Phone phone) => this.phone = phone;

        protected override void EnableTimer() => timer = new Timer(_ => phone.Loop.Post(__ => SendSignals(-1), null), null, 16, 16);

        internal void Stop() => DisableTimer();

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>The app's file store (Forms keeps its image cache there), one folder for the process.</summary>
    internal sealed class PhoneStore : IIsolatedStorageFile
    {
        private static readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phone-standin-store")).FullName;

        private static string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920 with scale 3, where the Android device info reads
        /// the real display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The services the app gets from DependencyService and the plugins' Current.</summary>
    internal sealed class PhoneServices : IMessage, ICloseApplication, ISystemResourcesProvider, IDeserializer, IConnectivity, IDeviceInfo, IMedia
    {
        private readonly Phone phone;

        public PhoneServices(Phone phone) => this.phone = phone;
        public bool IsConnected { get; set; } = true;
        public string Id => phone.Id;

        /// <summary>The picture the camera or gallery returns next (the `photo` command), used once.</summary>
        public string Photo { get; set; }

        private string PropertiesFile => Path.Combine(phone.DataDir, "properties.json");
        public void LongAlert(string message) => phone.Note("toast: " + message);
        public void ShortAlert(string message) => phone.Note("toast: " + message);
        public void closeApplication() => phone.Close();

        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                         Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                resources[key] = new Style(typeof(Label));
            return resources;
        }

        // Application.Properties: one JSON object, each value kept with its type name.
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(PropertiesFile))
                foreach (var p in JObject.Parse(File.ReadAllText(PropertiesFile)).Properties())
                    properties[p.Name] = p.Value.Type == JTokenType.Null ? null : p.Value["value"].ToObject(Type.GetType((string)p.Value["type"]));
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var json = new JObject(properties.Select(p => new JProperty(p.Key, p.Value == null ? null
                : new JObject(new JProperty("type", p.Value.GetType().FullName), new JProperty("value", JToken.FromObject(p.Value))))));
            Directory.CreateDirectory(phone.DataDir);
            File.WriteAllText(PropertiesFile, json.ToString());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Camera and gallery are always reported present, and the options passed below are
        /// ignored, where the plugin checks the device and applies the size and storage options.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public Task<bool> Initialize() => Task.FromResult(true);
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(TakePhoto());
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(TakePhoto());

        /// <summary>
        /// This returns the preset file once and null after that, as the plugin returns null when
        /// the user cancels; no picture is taken or copied.
        /// </summary>
        private MediaFile TakePhoto()
        {
            var path = Photo;
            Photo = null;
            return path == null ? null : new MediaFile(path);
        }
    }
}
