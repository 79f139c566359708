/*
 * Implements IMessage on Android: each alert is a toast on the application context, ShortAlert
 * with the short duration and LongAlert with the long one.
 */
using Android.Widget;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelmeLin.Droid.MessageAndroid))]
namespace PelmeLin.Droid
{
    public class MessageAndroid : IMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
