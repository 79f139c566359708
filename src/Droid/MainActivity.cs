/*
 * Starts the Android app in a single portrait activity and marks it offline before the shared App
 * is created. It then initialises Forms, the current-activity plugin, Essentials and the image
 * renderer, and forwards permission results to Essentials.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using FFImageLoading.Forms.Platform;
using PelmeLin.Droid.Other;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PelmeLin.Droid
{
    /// <summary>
    /// Rotation and screen-size changes do not recreate the activity.
    /// </summary>
    [Activity(Label = "PelmeLin", MainLauncher = true, Icon = "@drawable/ic_stat_PelmeLin", Theme = "@style/MyTheme",
         ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // The tab and toolbar layouts must be set before base.OnCreate builds the activity.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            // App.isOffline is only ever set to true here; an existing true value is not cleared
            // when a connection is present.
            if (!CrossConnectivity.Current.IsConnected)
            {
                App.isOffline = true;
            }
            base.OnCreate(bundle);
            
            global::Xamarin.Forms.Forms.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            // Launcher, Browser, PhoneDialer, Share and the media plugin's permission requests need
            // Essentials to know this activity; every CachedImage needs its renderer.
            Xamarin.Essentials.Platform.Init(this, bundle);
            CachedImageRenderer.Init(true);
            // The App is created only after every Init call above has run.
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Permission results go to Essentials before base handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Base is not called, so the back button does not close or leave this activity.
        /// </summary>
        public async override void OnBackPressed()
        {
        }
    }
}
