using PelmeLin.Common;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelmeLin
{
    public partial class App : Application
    {
        /// <summary>
        /// Set by Cart before opening Details, so the details page can tell an edit from a new
        /// item.
        /// </summary>
        public static bool isEdit = false;
        public static bool isOffline = false;
        public static bool isDouble = false;

        protected override void OnStart()
        {
            // Android restores the flag on start and saves it on sleep; iOS only restores it on
            // resume. A restored flag holds only while there is still no connection.
            if (Device.RuntimePlatform == Device.Android)
            {
                isOffline = Preferences.Get("isOffline", false) && !ChkConnection();
            }
        }

        protected override void OnSleep()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Preferences.Set("isOffline", isOffline);
            }
        }

        protected override void OnResume()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                isOffline = Preferences.Get("isOffline", false) && !ChkConnection();
            }
        }
    }
}
