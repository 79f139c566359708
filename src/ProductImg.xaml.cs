/*
 * Shows a product's name, code and first picture, with a cart badge and back, cart and home
 * buttons. GetCart refreshes the badge each time the page appears. The isTap flag lets only one
 * navigation run at a time.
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
    public partial class ProductImg : ContentPage
    {
        bool isTap = false;

        public ProductImg(string code, string name, List<PrdImg> images)
        {
            InitializeComponent();
            Title = name;
            title1.Text = name;
            pcode.Text = code;
            // A null or empty picture list leaves the image empty; only the first entry is shown.
            if (images != null && images.Count != 0)
            {
                img.Source = images[0].PRD_IMG;
            }
        }

        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                // Hidden before the request, so any failure or a count of zero leaves the badge
                // hidden.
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

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // This page sits on a navigation stack, so back pops that stack rather than a modal
            // one.
            await Navigation.PopAsync();
            isTap = false;
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // The cart opens modally in its own NavigationPage, without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // A new Dashboard as main page discards this page and every stack above the tabs.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
