// Stand-in for the Xamarin.Essentials calls the app makes: the served package's netstandard build
// throws NotImplementedInReferenceAssembly for each of them. Preferences are kept in memory;
// what a launcher, browser, dialer or share sheet would open goes to the phone that hosts the app
// (DeviceHost), which also gives the screen's size.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceHost
    {
        /// <summary>Called with what opens ("launcher", "browser", "dialer", "share") and its target.</summary>
        public static Action<string, string> Open { get; set; }

        public static DisplayInfo Display { get; set; }

        internal static Task Show(string what, string target)
        {
            if (Open == null)
                throw new FeatureNotSupportedException(what + " is not available");
            Open(what, target);
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => DeviceHost.Display;
    }

    public static class Preferences
    {
        /// <summary>
        /// Preferences are kept only in memory for the process, unlike Essentials, which keeps them
        /// on the device.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => values.TryGetValue(key, out var v) ? (string)v : defaultValue;

        public static bool Get(string key, bool defaultValue) => values.TryGetValue(key, out var v) ? (bool)v : defaultValue;

        public static void Set(string key, string value) => values[key] = value;

        public static void Set(string key, bool value) => values[key] = value;
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => DeviceHost.Show("launcher", uri);

        public static Task OpenAsync(Uri uri) => DeviceHost.Show("launcher", uri.ToString());
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public enum BrowserTitleMode
    {
        Default,
        Show,
        Hide
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        /// <summary>
        /// The launch options are ignored.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => DeviceHost.Show("browser", uri);
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            DeviceHost.Show("dialer", number);
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Only Text reaches the host; Uri, Title and Subject are dropped.
        /// </summary>
        public static Task RequestAsync(ShareTextRequest request) => DeviceHost.Show("share", request.Text);
    }
}
