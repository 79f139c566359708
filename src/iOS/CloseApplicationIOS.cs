using ObjCRuntime;
using PelmeLin.Services;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelmeLin.iOS.CloseApplicationIOS))]
namespace PelmeLin.iOS
{
    public class CloseApplicationIOS : ICloseApplication
    {
        public void closeApplication()
        {
            // iOS has no public API to quit an app; this private selector ends it cleanly.
            UIApplication.SharedApplication.PerformSelector(new Selector("terminateWithSuccess"), null, 0f);
        }
    }
}
