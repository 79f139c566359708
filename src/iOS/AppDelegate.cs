/*
 * Starts the iOS app by initialising Forms, the cached image renderer and the two Syncfusion
 * renderers, then loading the shared App.
 */
using Foundation;
using UIKit;
using Xamarin.Forms;
using FFImageLoading.Forms.Touch;
using Syncfusion.SfBarcode.XForms.iOS;
using Syncfusion.ListView.XForms.iOS;

namespace PelmeLin.iOS
{
    [Register("AppDelegate")]
    public partial class AppDelegate : global::Xamarin.Forms.Platform.iOS.FormsApplicationDelegate
    {
        public override bool FinishedLaunching(UIApplication uiApplication, NSDictionary launchOptions)
        {
            global::Xamarin.Forms.Forms.Init();
            CachedImageRenderer.Init(); 
            // The Syncfusion barcode and list view renderers are created here so they are
            // available before LoadApplication runs.
            new SfBarcodeRenderer();
            new SfListViewRenderer();
            LoadApplication(new App());
            return base.FinishedLaunching(uiApplication, launchOptions);
        }
    }
}
