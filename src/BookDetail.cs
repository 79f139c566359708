/*
 * Shows the details of one order on a Xamarin.Forms page. The order-number constructor sets both
 * titles, shows a loading popup with a running activity indicator, and stores the number. Each
 * time the page appears, two independent web requests start: one fetches the device's cart count
 * to show or hide the cart badge, and the other fetches the order's detail rows for the list and
 * header labels. The booking request closes the popup when it ends. The navigation handlers share
 * a flag so that repeated taps start only one navigation.
 */
using System;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetail : ContentPage
    {
        /// <summary>
        /// Set while a navigation is in progress, so a tap during the await is ignored.
        /// </summary>
        bool isTap = false;
        /// <summary>
        /// Order number sent as the cnd query value; stays 0 when the parameterless constructor is
        /// used.
        /// </summary>
        int cOrd = 0;
        public BookDetail()
        {
            InitializeComponent();
        }
        public BookDetail(Int32 rorder)
        {
            InitializeComponent();

            Title = "Order No : " + rorder.ToString();
            title1.Text = "Order No : " + rorder.ToString();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            cOrd = rorder;
        }
        protected override void OnAppearing()
        {
            // Both methods are async void, so they run concurrently, and OnAppearing does not wait
            // for either.
            GetCart();
            GetBooking();
            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;

                var client = new HttpClient();
                string cparam = "unid=" + App.pDeviceId;

                var response = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + cparam);
                var records = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The first object's CNT field is the count; for example, [{"CNT":"3"}] shows 3
                // and reveals the badge.
                int reccnt = Int16.Parse(records[0]["CNT"].ToString());
                cart.Text = reccnt.ToString();

                if (reccnt != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception e)
            {

            }
        }


        private async void GetBooking()
        {
            try
            {
                var client = new HttpClient();


                string cparam = "unid=" + App.pDeviceId;
                cparam = cparam + "&type=" + "O";
                cparam = cparam + "&option=" + "details";
                // For order 12 the query ends type=O&option=details&cnd=12.
                cparam = cparam + "&cnd=" + cOrd.ToString();

                var response = await client.GetStringAsync(App.pUrl + "getBooking.aspx?" + cparam);
                var books = JsonConvert.DeserializeObject<List<OrderDet>>(response);
                lstBook.ItemsSource = books;

                // Header labels come only from the first row; an empty list leaves their previous
                // text.
                if (books.Count != 0)
                {
                    OrderDet records = books.ElementAt(0);

                    username.Text = records.USERNAME;
                    billdate.Text = records.BILLDATE;                    
                }

            }
            catch (Exception e)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            // Reached after success or a caught failure, so the popup closes either way.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        async void Cart_Clicked(System.Object sender, System.EventArgs e)
        {
            if (!isTap)
            {
                isTap = true;
                // Cart opens modally inside its own NavigationPage, without animation.
                await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
                isTap = false;
            }
        }

        void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            popup.IsVisible = false;
        }

        async void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!isTap)
            {
                isTap = true;
                await Navigation.PopAsync();
                isTap = false;
            }
        }
        void Home_Clicked(System.Object sender, System.EventArgs e)
        {
            if (!isTap)
            {
                isTap = true;
                // Replaces the root page instead of pushing, so the current navigation stack is
                // dropped.
                Application.Current.MainPage = new Dashboard();
                isTap = false;
            }
        }
    }
}
