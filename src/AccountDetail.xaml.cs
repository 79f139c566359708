/*
 * Shows one reseller's details, looked up by the party code given to the constructor together with
 * the device id, and a badge with the number of items in the cart. When the page appears, GetCart
 * and GetData are started one after the other but neither is awaited, so both web requests are in
 * flight while the page shows a busy overlay. Only GetData hides that overlay, on success or
 * failure. The Cart, Back and Home handlers share the isTap flag, so a second tap is ignored while
 * one navigation is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Drawing;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetail : ContentPage
    {
        /// <summary>
        /// Set before a navigation starts and cleared after it ends by the Cart, Back and Home
        /// handlers; the call and web handlers do not check it.
        /// </summary>
        bool isTap = false;
        /// <summary>
        /// Sent as the par_code query value in GetData; the parameterless constructor leaves it
        /// empty, so the request goes out with an empty par_code.
        /// </summary>
        string cPar_code = "";

        public AccountDetail()
        {
            InitializeComponent();
        }

        public AccountDetail(string rPar_code)
        {
            InitializeComponent();
            cPar_code = rPar_code;
        }

        protected override void OnAppearing()
        {
            // The overlay stays up until GetData finishes, whether or not GetCart has finished.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;

            // Both methods are async void, so OnAppearing returns as soon as each reaches its
            // first await.
            GetCart();
            GetData();

            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                // The badge is hidden before the request, so any failure below leaves it hidden.
                fcart.IsVisible = false;

                var client = new HttpClient();

                var qry = "unid=" + App.pDeviceId;
                var response = await client.GetStringAsync("http://api.example/adhoc/ambikas/getCart.aspx?" + qry);
                var RessJson = JsonConvert.DeserializeObject<List<Dictionary<string, Object>>>(response);

                // Only the first row's CNT is read, as a short: "3" shows the badge with 3, while
                // "0" keeps it hidden. An empty list, a missing key or a non-numeric value throws
                // and is silently caught.
                var count = short.Parse(RessJson[0]["CNT"].ToString());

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
            catch (Exception)
            {

            }
        }
        private async void GetData()
        {
            try
            {
                var client = new HttpClient();

                string qry = "unid=" + App.pDeviceId;
                qry += "&par_code=" + cPar_code;
                var response = await client.GetStringAsync("http://api.example/adhoc/ambikas/GetReseller.aspx?" + qry);
                var RessJson = JsonConvert.DeserializeObject<List<Reseller>>(response);

                // An empty list throws here, which goes to the catch block: the overlay is hidden
                // and the retry alert is shown.
                Reseller result = RessJson.ElementAt(0);

                // The logo is set only when LOGO parses as an absolute URI; otherwise the image
                // keeps its default source.
                if (Uri.TryCreate(result.LOGO, UriKind.Absolute, out Uri logoUri))
                {
                    logo.Source = new UriImageSource
                    {
                        Uri = logoUri,
                        CachingEnabled = false,
                        CacheValidity = new TimeSpan(1, 0, 0)
                    };
                }

                compname.Text = result.PAR_NAME;

                var _addr = "";

                // The address block is shown only when PAR_ADD1 is present; if it is empty the
                // whole row is hidden even when city or PIN are set. Example: ADD1 "12 Main Rd",
                // ADD3 "Block B", CITY "Lakeside", PIN "400001" with the rest empty gives "12 Main
                // Rd", "Block B" and "Lakeside 400001" on three lines.
                if (!string.IsNullOrEmpty(result.PAR_ADD1))
                {
                    _addr = result.PAR_ADD1;

                    if (!string.IsNullOrEmpty(result.PAR_ADD2))
                    {
                        _addr = _addr + Environment.NewLine + result.PAR_ADD2;
                    }

                    if (!string.IsNullOrEmpty(result.PAR_ADD3))
                    {
                        _addr = _addr + Environment.NewLine + result.PAR_ADD3;
                    }

                    var _specialadd = "";

                    if (!string.IsNullOrEmpty(result.AREA))
                    {
                        _specialadd = result.AREA;
                    }

                    if (!string.IsNullOrEmpty(result.CITY))
                    {
                        // A space is added only when something is already in the second line, so
                        // it never starts with a space.
                        _specialadd = _specialadd + (!string.IsNullOrWhiteSpace(_specialadd) ? " " : "") + result.CITY;
                    }

                    if (!string.IsNullOrEmpty(result.PIN))
                    {
                        _specialadd = _specialadd + (!string.IsNullOrWhiteSpace(_specialadd) ? " " : "") + result.PIN;
                    }

                    if (!string.IsNullOrEmpty(result.STATE))
                    {
                        _specialadd = _specialadd + (!string.IsNullOrWhiteSpace(_specialadd) ? " " : "") + result.STATE;
                    }
                    // The line break before the area, city, PIN and state line is added only when
                    // that line is not blank.
                    addr.Text = _addr + (!string.IsNullOrWhiteSpace(_specialadd) ? Environment.NewLine : "") + _specialadd;
                }
                else
                {
                    maddr.IsVisible = false;
                }



                // Each optional field below follows the same rule: fill its label, or hide the row
                // that holds it when the value is blank.
                if (!string.IsNullOrWhiteSpace(result.CONTPERS))
                {
                    contpers.Text = result.CONTPERS;
                }
                else
                {
                    mcontpers.IsVisible = false;
                }

                if (!string.IsNullOrWhiteSpace(result.TEL1))
                {
                    telno.Text = result.TEL1;
                }
                else
                {
                    mtel.IsVisible = false;
                }

                if (!string.IsNullOrWhiteSpace(result.MOBNO))
                {
                    mobno.Text = result.MOBNO;
                }
                else
                {
                    mmobno.IsVisible = false;
                    // The call button reads its numbers from mobno, so it is hidden along with the
                    // mobile row.
                    callnow.IsVisible = false;
                }

                if (!string.IsNullOrWhiteSpace(result.EMAIL))
                {
                    email.Text = result.EMAIL;
                }
                else
                {
                    memail.IsVisible = false;
                }

                if (!string.IsNullOrWhiteSpace(result.WEB))
                {
                    web.Text = result.WEB;
                }
                else
                {
                    mweb.IsVisible = false;
                }

                if (!string.IsNullOrWhiteSpace(result.REMARKS))
                {
                    remarks.Text = result.REMARKS;
                }
                else
                {
                    remarks.IsVisible = false;
                }

                // The overlay is cleared only after every field has been filled.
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
                return;
            isTap = true;

            // Opened without animation; isTap is reset only once the push completes.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);

            isTap = false;
        }

        async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;

            await Navigation.PopModalAsync();

            isTap = false;
        }

        async void OnCall_Tapped(object sender, EventArgs e)
        {
            // MOBNO may hold several numbers separated by commas; each piece becomes one choice in
            // the sheet and is passed to the dialer exactly as split.
            string[] token = mobno.Text.Split(',');
            string action = await DisplayActionSheet("Call", "Cancel", null, token);

            // Both a blank result and the Cancel button skip dialing.
            if (!string.IsNullOrWhiteSpace(action) && action != "Cancel")
            {
                try
                {
                    PhoneDialer.Open(action);
                }
                catch (ArgumentNullException anEx)
                {
                    // Number was null or white space
                }
                catch (FeatureNotSupportedException ex)
                {
                    // Phone Dialer is not supported on this device.
                }
                catch (Exception ex)
                {
                    // Other error has occurred.
                }
            }
        }

        async void OnWeb_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The scheme is always prefixed, so the stored WEB value is used as a bare host
                // and path.
                var uri = "https://" + web.Text;

                await Browser.OpenAsync(uri, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = System.Drawing.Color.AliceBlue,
                    PreferredControlColor = System.Drawing.Color.Violet
                });
            }
            catch (Exception)
            {
                // An unexpected error occurred. No browser may be installed on the device.
            }
        }

        void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;

            // Replacing the main page is synchronous, so isTap is cleared right away.
            Application.Current.MainPage = new Dashboard();

            isTap = false;
        }
    }
}
