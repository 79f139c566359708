using PelmeLin.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelmeLin.Droid.CloseApplicationAndroid))]
namespace PelmeLin.Droid
{
    public class CloseApplicationAndroid : ICloseApplication
    {
        public void closeApplication()
        {
            // The app has a single activity, so finishing it closes the app.
            CrossCurrentActivity.Current.Activity?.Finish();
        }
    }
}
