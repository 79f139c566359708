/*
 * Runs a device registration flow against remote pages and switches panels on this page based on
 * the replies. The user's details go out in a query string, and the reply comes back as JSON: a
 * list of dictionaries. The "result" code in the first entry decides which panel shows: the
 * registration form, OTP entry or a message panel, or the app moves on to Dashboard. ChkStatus is
 * the shared dispatcher used by the status constructor, the guest path and the normal registration
 * path. Every request goes through one HttpClient field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeLin.CustomControl;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// One client instance is reused by every request the page sends, from all the handlers
        /// below.
        /// </summary>
        HttpClient _client = new HttpClient();

        /// <summary>
        /// Shows the blank registration form with input focus on the company name field.
        /// </summary>
        public Register()
        {
            InitializeComponent();
            Title = "Register";
            title1.Text = "title1";
            compname.Focus();
        }

        #region [Show user registration status]
        /// <summary>
        /// Builds the page from a status reply fetched elsewhere. The result parameter is not read:
        /// the panel shown comes only from the first entry of rDetails, through ChkStatus, and a
        /// malformed reply throws straight out of the constructor.
        /// </summary>
        public Register(byte result, List<Dictionary<string, object>> rDetails)
        {
            InitializeComponent();
            ChkStatus(rDetails);
        }
        #endregion

        /// <summary>
        /// Registers as a guest using fixed placeholder details. The device id and registration id
        /// are the only values taken from App. The reply goes through the same ChkStatus dispatch
        /// as a normal registration.
        /// </summary>
        private async void OnSkip(object sender, EventArgs e)
        {
            string uri = "unid=" + App.pDeviceId;
            uri += "&mobno=" + "9999999999";
            uri += "&username=" + "Guest User";
            uri += "&email=" + "";

            uri += "&compname=" + "Guest";
            uri += "&remarks=" + "";
            uri += "&regid=" + App.pRegid;
            uri += "&apnsid=" + "";
            uri += "&par_add1=" + "";
            uri += "&gstin=" + "";
            uri += "&app_otp=1";

            try
            {
                var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//Register.aspx?" + uri);
                activityIndicator.IsRunning = false;
                var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);
                ChkStatus(rDetails);
            }
            catch
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
        }

        /// <summary>
        /// The activity indicator starts before validation. Checks run in order, and each later
        /// check is skipped once one has failed, so at most one alert appears per click.
        /// </summary>
        private void BtnRegister_Clicked(object sender, EventArgs e)
        {
            activityIndicator.IsEnabled = true;
            activityIndicator.IsRunning = true;

            bool isInvalid = false;
            if (string.IsNullOrWhiteSpace(mobno.Text))
            {
                DisplayAlert(App.pTitle, "Please enter Mobile No.", "Ok");
                isInvalid = true;
            }
            else if (mobno.Text.Substring(0, 1) == "0" || mobno.Text.Substring(0, 1) == "+" || mobno.Text.Length <= 9 || !mobno.Text.All(char.IsDigit))
            {
                DisplayAlert(App.pTitle, "Please enter a valid 10 digit Mobile No. It should not start with 0 or + ", "Ok");
                isInvalid = true;
            }
            // The username is checked only after the mobile number has passed, which keeps the
            // one-alert behaviour.
            if (!isInvalid && string.IsNullOrEmpty(username.Text))
            {
                DisplayAlert(App.pTitle, "Please enter Username", "Ok");
                isInvalid = true;
            }

            if (!isInvalid)
                OnRegister();
        }


        #region [Register user]
        /// <summary>
        /// Free-text fields are URL-encoded so that spaces or ampersands in them cannot break the
        /// query into extra parameters. The mobile number is appended as typed because
        /// BtnRegister_Clicked has already limited it to digits.
        /// </summary>
        private async void OnRegister()
        {
            string uri = "unid=" + App.pDeviceId;
            uri += "&mobno=" + mobno.Text;
            uri += "&regid=" + System.Web.HttpUtility.UrlEncode(App.pRegid);
            uri += "&apnsid=" + System.Web.HttpUtility.UrlEncode(App.pApnsid);
            uri += "&username=" + System.Web.HttpUtility.UrlEncode(username.Text);
            uri += "&email=" + System.Web.HttpUtility.UrlEncode(email.Text);

            uri += "&compname=" + System.Web.HttpUtility.UrlEncode(compname.Text);
            uri += "&remarks=" + System.Web.HttpUtility.UrlEncode(remarks.Text);
            uri += "&par_add1=" + System.Web.HttpUtility.UrlEncode(addr.Text);
            uri += "&gstin=" + System.Web.HttpUtility.UrlEncode(gstin.Text);
            uri += "&app_otp=1";

            try
            {
                // A network failure, a JSON error, or a parse error inside ChkStatus all land in
                // the catch below.
                var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//Register.aspx?" + uri);
                activityIndicator.IsRunning = false;
                var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);
                ChkStatus(rDetails);
            }
            catch
            {
                // The indicator is stopped on the failure path as well as on success.
                activityIndicator.IsRunning = false;
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
        }
        #endregion

        #region [Check user registration status]
        /// <summary>
        /// Only the first dictionary of the reply is read. byte.Parse throws on a non-numeric code
        /// or one outside 0–255. Codes 0 and 2 show the message together with the approval-check
        /// button. Codes 1 and 3 save the username and open Dashboard. Code 10 opens OTP entry and
        /// code 250 shows the form. Any other code shows the message without the approval button.
        /// </summary>
        private void ChkStatus(List<Dictionary<string, object>> result)
        {
            switch (byte.Parse(result[0]["result"].ToString()))
            {
                case 0:
                case 2:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                    // The reply carries a literal backslash followed by n, which is turned into a
                    // real line break. For example, "Pending\nCall us" is shown on two lines.
                    lblmsg.Text = result[0]["message"].ToString().Replace("\\n", System.Environment.NewLine);
                    chkappr.IsVisible = true;
                    break;
                case 1:
                    // The username comes from the form field, not the reply, and is stored under a
                    // key prefixed with the app name in the application's Properties dictionary.
                    Application.Current.Properties[App.pAppName + "_username"] = username.Text;
                    Application.Current.MainPage = new Dashboard();
                    break;
                case 10:  //OTP Confirm
                    // The expiry is parsed as a short and widened to int. It becomes the countdown
                    // length in seconds before Resend is enabled.
                    OtpOption(result[0]["otptext"].ToString(), short.Parse(result[0]["otpexpiry"].ToString()));
                    break;
                case 3: //After OTP Confirm
                    Application.Current.Properties[App.pAppName + "_username"] = username.Text;
                    Application.Current.MainPage = new Dashboard();
                    break;
                // Re-shows the form. The Skip button is offered only when the reply's autologin
                // value is exactly "1".
                case 250:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = true;
                    title1.Text = "Register";
                    step1.IsVisible = true;
                    if (result[0]["autologin"].ToString() == "1")
                        btnskip.IsVisible = true;
                    else
                        btnskip.IsVisible = false;

                    compname.IsVisible = true;
                    otpChk.IsVisible = false;
                    message.IsVisible = false;
                    break;
                // Same as the 0/2 panel except that chkappr keeps whatever visibility it already
                // had.
                default:
                    Title = App.pTitle;
                    title1.Text = App.pTitle;
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                    lblmsg.Text = result[0]["message"].ToString().Replace("\\n", System.Environment.NewLine);
                    break;
            }
        }
        #endregion

        #region [Show OTP entry and start countdown timer]
        /// <summary>
        /// Resets the OTP entry, shows only the OTP panel and starts a countdown. Each call starts
        /// its own timer.
        /// </summary>
        private void OtpOption(string otptext, int otpSeconds)
        {
            Title = "OTP";
            title1.Text = "OTP";
            otp.Text = "";
            register.IsVisible = false;
            otpChk.IsVisible = true;
            message.IsVisible = false;
            otp.Focus();

            otptext = otptext.Replace("\\n", System.Environment.NewLine);
            otphead.Text = otptext;

            resend.Text = "Resend OTP";
            resend.IsEnabled = false;
            resend.TextColor = Color.White;
            // A local copy is captured by the timer closure, so each countdown works on its own
            // value rather than a shared field.
            int TotalSec = otpSeconds;
            // The callback runs once per second. Returning true schedules the next tick and
            // returning false ends the timer.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // The decrement happens in the main-thread block, so the zero test sees it on a
                // later tick. For example, with otpSeconds = 3 the ticks show 00:02, 00:01 and
                // 00:00, and the fourth tick enables Resend and stops.
                if (TotalSec == 0)
                {
                    resend.Text = "Resend OTP";
                    resend.IsEnabled = true;
                    return false; // True = Repeat again, False = Stop the timer
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        resend.IsEnabled = false;
                        resend.TextColor = Color.White;
                        TotalSec--;
                        // Only the minutes and seconds components are shown. For example, 125 is
                        // decremented to 124 and displayed as "Resend OTP(02:04)".
                        TimeSpan t = TimeSpan.FromSeconds(TotalSec);
                        resend.Text = string.Format("Resend OTP({0:00}:{1:00})", t.Minutes, t.Seconds);
                    });
                }

                return true;
            });
        }
        #endregion

        #region [Check OTP]
        /// <summary>
        /// The button is disabled for the request to stop repeat submissions. The catch swallows
        /// errors, so the re-enable at the end runs either way.
        /// </summary>
        private async void ChkOTP_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            try
            {
                var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//ChkOtp.aspx?unid=" + App.pDeviceId + "&otp=" + otp.Text);

                var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);
                byte result = byte.Parse(rDetails[0]["result"].ToString());

                // A result of 1 means the OTP was accepted, and the message panel with the
                // approval check is shown. A result of 2 (expired) or 0 (invalid) alerts and keeps
                // OTP entry open. Any other code stays on OTP entry silently.
                if (result == 1)
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;

                    Title = App.pTitle;
                    title1.Text = App.pTitle;

                    lblmsg.Text = rDetails[0]["message"].ToString();

                    chkappr.IsVisible = true;
                }
                else if (result == 2 || result == 0)
                {
                    if (result == 2)
                        await DisplayAlert(App.pTitle, "OTP Expired.Please click on Resend for New OTP.", "Ok");
                    else
                        await DisplayAlert(App.pTitle, "Invalid OTP.", "Ok");

                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    message.IsVisible = false;

                    otp.Focus();

                }
                else
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    message.IsVisible = false;
                }
            }
            catch
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }

            ((Button)sender).IsEnabled = true;
        }
        #endregion

        #region [Resend OTP]
        /// <summary>
        /// Asks the server for a new OTP for this device. The sender button is disabled while the
        /// request runs and re-enabled at the end.
        /// </summary>
        private async void Resend_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            try
            {
                var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//ResendOtp.aspx?unid=" + App.pDeviceId);

                var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);
                byte result = byte.Parse(rDetails[0]["result"].ToString());

                // A result of 1 restarts OTP entry with the new prompt text and expiry, so a fresh
                // countdown begins. A result of 2 keeps the OTP panel. Any other result switches
                // to the message panel without changing its text.
                if (result == 1)
                {
                    await DisplayAlert(App.pTitle, "OTP Sent.", "Ok");

                    OtpOption(rDetails[0]["otptext"].ToString(), short.Parse(rDetails[0]["otpexpiry"].ToString()));
                }
                else if (result == 2)
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    otp.Focus();
                    message.IsVisible = false;
                }
                else
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                }
            }
            catch
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }

            ((Button)sender).IsEnabled = true;
        }
        #endregion

        #region [Check User Approval]
        /// <summary>
        /// Polls whether this device's registration has been approved, once App.ChkConnection
        /// reports a connection. On approval the name from the reply is stored, as the raw object
        /// rather than a string, and Dashboard opens. Otherwise the reply's message replaces the
        /// label text.
        /// </summary>
        private async void Chkappr_Clicked(object sender, EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//ChkUid.aspx?unid=" + App.pDeviceId);

                    var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);

                    if (byte.Parse(rDetails[0]["result"].ToString()) == 1)
                    {
                        Application.Current.Properties[App.pAppName + "_username"] = rDetails[0]["name"];
                        Application.Current.MainPage = new Dashboard();
                    }
                    else
                        lblmsg.Text = rDetails[0]["message"].ToString().Replace("\\n", System.Environment.NewLine);
                }
                catch (Exception ex)
                {
                    // On any failure the app shows the connection page, which is handed this page
                    // as an argument.
                    lblmsg.Text = ex.Message;
                    Application.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                // With no connection, the connection page is built without a page argument and set
                // as MainPage on the main thread.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new NetConnection());
                });
            }
        }
        #endregion

        #region [Delete User Registration]
        /// <summary>
        /// Removes this device's registration on the server. On success the form is shown again
        /// with the Skip button hidden. Failure handling follows the same pattern as
        /// Chkappr_Clicked.
        /// </summary>
        private async void OnDeleteRegister(object sender, EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    var response1 = await _client.GetStringAsync("http://service.example/adhoc/ambikas//DeleteRegister.aspx?unid=" + App.pDeviceId);

                    var rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response1);
                    if (byte.Parse(rDetails[0]["result"].ToString()) == 1)
                    {
                        Title = App.pTitle;
                        title1.Text = App.pTitle;
                        register.IsVisible = true;
                        title1.Text = "Register - Step1";
                        step1.IsVisible = true;
                        btnskip.IsVisible = false;
                        otpChk.IsVisible = false;
                        message.IsVisible = false;
                    }
                    else
                        lblmsg.Text = rDetails[0]["message"].ToString();
                }
                catch (Exception ex)
                {
                    lblmsg.Text = ex.Message;
                    Application.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new NetConnection());
                });
            }
        }
        #endregion
    }
}
