/*
 * Shows one text page from the store: the terms and conditions for type "T", or the about-us text
 * for any other type, with a cart badge and back, cart and home buttons. The constructor sets the
 * heading and starts GetDetails, which fills the body once. GetCart runs on every appearing, so
 * the badge follows changes made on other pages. The shared isTap flag lets only one navigation
 * run at a time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_TC : ContentPage
    {
        /// <summary>
        /// Set while a navigation handler runs; a second tap that arrives before the awaited
        /// navigation finishes returns at once.
        /// </summary>
        bool isTap = false;
        private string cType;

        public About_TC(string type)
        {
            InitializeComponent();
            cType = type;
            if (cType == "T")
            {
                Title = "Terms & Condition";
                title1.Text = "Terms & Condition";
            }
            else
            {
                Title = "About Us";
                title1.Text = "About Us";
            }
            GetDetails();
        }

        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }

        /// <summary>
        /// Reads the cart count from the CNT field of the first row getCart.aspx returns for this
        /// device. The badge is hidden first, so a failed request or a count of 0 leaves it hidden;
        /// CNT "3" shows the badge with 3.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                string url = "http://shop.example/adhoc/store/" + "getCart.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var cItems = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                int tCount = short.Parse(cItems[0]["CNT"].ToString());
                cart.Text = tCount.ToString();
                if (tCount != 0) { fcart.IsVisible = true; } else { fcart.IsVisible = false; }
            }
            catch (Exception)
            {

            }
        }

        private async void GetDetails()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                parameters = parameters + "&type=" + cType;
                string url = "http://shop.example/adhoc/store/" + "GetDetails.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var details1 = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The server text holds a backslash followed by n, as two characters, where a line
                // should break; each such pair becomes the platform newline here.
                details.Text = details1[0]["DETAILS"].ToString().Replace("\\n", Environment.NewLine);
            }
            catch (Exception)
            {

            }
            // Runs after success and failure alike, so the busy overlay does not stay up after the
            // request ends.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // The page is closed by popping the modal stack.
            await Navigation.PopModalAsync();
            isTap = false;
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // Replacing MainPage with a new Dashboard drops every modal and navigation stack above
            // it and opens on the first tab.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
