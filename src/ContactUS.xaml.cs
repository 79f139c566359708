/*
 * A contact page that starts two web requests keyed by App.pDeviceId each time it appears, behind
 * a busy popup. One request fills the cart badge and the other fills the company contact labels
 * and the number to dial, then hides the popup. The back, cart and home handlers share the isTap
 * flag, so further taps are ignored while a navigation is running. The call and web handlers pass
 * the stored number and the shown web text to the device dialer and browser.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUS : ContentPage
    {
        /// <summary>
        /// Set before a navigation starts and cleared after it finishes, so a second tap arriving
        /// during an awaited push or pop returns early.
        /// </summary>
        bool isTap = false;
        /// <summary>
        /// Filled only by GetData, so it stays null until that response has been parsed.
        /// </summary>
        string callno;

        public ContactUS()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Both calls are async void and not awaited, so they run concurrently. Only GetData
            // closes the popup, on success or failure.
            GetCart();
            GetData();
            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                // The badge is hidden first, so any failure below leaves it hidden.
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string responseString = await client.GetStringAsync("http://store.example/adhoc/shop/getCart.aspx?" + "unid=" + App.pDeviceId);
                // Reads CNT from the first row and parses it as a short. For example, "3" shows 3
                // on the badge. A missing row or a value outside short range throws into the empty
                // catch.
                int count = short.Parse(JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(responseString)[0]["CNT"].ToString());
                cart.Text = count.ToString();
                if (count != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        async void GetData()
        {
            try
            {
                HttpClient client = new HttpClient();
                string responseString = await client.GetStringAsync("http://store.example/adhoc/shop/" + "/getCDet.aspx?unid=" + App.pDeviceId);
                // Only the first row is used. An empty list or a missing key throws, and the catch
                // closes the popup and shows an alert.
                List<Dictionary<string, object>> getList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(responseString);
                compname.Text = getList[0]["COMPNAME"].ToString();
                addr.Text = getList[0]["CONTACT"].ToString();
                telno.Text = getList[0]["TELNO1"].ToString();
                mobno.Text = getList[0]["MOBNO"].ToString();
                email.Text = getList[0]["EMAIL"].ToString();
                web.Text = getList[0]["WEB"].ToString();
                callno = getList[0]["CALLNO"].ToString();
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;

            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
        }
        async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }
        async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            await Navigation.PopModalAsync();
            isTap = false;
        }
        void OnCall_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from opening the dialer, such as a tap before callno is loaded, are
                // caught below and ignored.
                PhoneDialer.Open(callno);
            }
            catch (ArgumentNullException)
            {

            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }
        async void OnWeb_Tapped(object sender, EventArgs e)
        {
            try
            {
                string url = "https://" + web.Text;

                var options = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = System.Drawing.Color.AliceBlue,
                    PreferredControlColor = System.Drawing.Color.Violet
                };

                await Browser.OpenAsync(url, options);
            }
            catch (Exception ex)
            {
                
            }
        }
        
        void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            // Replaces the app's root page rather than pushing or popping. Because nothing is
            // awaited, isTap is cleared straight away.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
