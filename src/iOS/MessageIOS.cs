/*
 * Shows a text message on iOS as an alert without buttons, presented from the topmost controller
 * over the key window's root, and dismisses it with a timer after 3.5 seconds for LongAlert or 2
 * seconds for ShortAlert; both public methods go through ShowAlert.
 */
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelmeLin.iOS.MessageIOS))]
namespace PelmeLin.iOS
{
    /// <summary>
    /// iOS has no toast, so the message is shown as an alert without buttons that closes itself.
    /// </summary>
    public class MessageIOS : IMessage
    {
        const double LongDelay = 3.5;
        const double ShortDelay = 2.0;

        public void LongAlert(string message)
        {
            ShowAlert(message, LongDelay);
        }

        public void ShortAlert(string message)
        {
            ShowAlert(message, ShortDelay);
        }

        void ShowAlert(string message, double seconds)
        {
            var alert = UIAlertController.Create(null, message, UIAlertControllerStyle.Alert);
            var presenter = UIApplication.SharedApplication.KeyWindow.RootViewController;
            // Climbs to the controller on top of any already presented one, since UIKit does not
            // present from a controller that is already presenting another.
            while (presenter.PresentedViewController != null)
            {
                presenter = presenter.PresentedViewController;
            }
            presenter.PresentViewController(alert, true, null);
            NSTimer.CreateScheduledTimer(seconds, timer =>
            {
                alert.DismissViewController(true, null);
                timer.Dispose();
            });
        }
    }
}
