/*
 * Shows the device's bookings and a cart count badge, loading both from a web service keyed by
 * App.pDeviceId. Either constructor shows a loading popup and starts GetBooking without awaiting
 * it. GetBooking hides the popup when its request ends, whether it succeeded or failed.
 * OnAppearing refreshes the cart count each time the page becomes visible. The tap handlers share
 * the isTap flag so that only one navigation runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Booking : ContentPage
    {
        /// <summary>
        /// Set while a navigation handler is running, so further taps return at once instead of
        /// opening duplicate pages.
        /// </summary>
        bool isTap;
        /// <summary>
        /// Booking type sent to the service; the parameterless constructor leaves it null, and the
        /// request then sends type "O".
        /// </summary>
        string cType;

        /// <summary>
        /// Constructor
        /// </summary>
        public Booking()
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            GetBooking();
        }

        public Booking(string rType)
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            cType = rType;
            // Only "C" gives the custom order title; any other value keeps the plain title but is
            // still sent as the type.
            title1.Text = (cType == "C") ? "Custom Order Booking" : "Booking";
            GetBooking();
        }

        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }

        /// <summary>
        /// Get Cart
        /// </summary>
        async void GetCart()
        {
            try
            {
                // Hidden first, so a failed request or unreadable reply, swallowed by the empty
                // catch, leaves the badge hidden.
                fcart.IsVisible = false;
                HttpClient oClient = new HttpClient();
                var dtls = "unid=" + App.pDeviceId;

                var uri1 = "http://api.example/adhoc/shop/getCart.aspx?" + dtls;
                var content = await oClient.GetStringAsync(uri1);
                List<Dictionary<string, object>> cartDet = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);

                // Reads the count from the first row's CNT field; an empty list or a non-numeric
                // value throws and ends up in the catch.
                int icount = short.Parse(cartDet[0]["CNT"].ToString());
                cart.Text = icount.ToString();
                if (icount != 0)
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

        /// <summary>
        /// Get Orders
        /// </summary>
        async void GetBooking()
        {
            try
            {
                HttpClient oClient = new HttpClient();
                var dtls = "unid=" + App.pDeviceId;
                // For example, new Booking("C") sends type=C, while new Booking() sends type=O.
                dtls += "&type=" + (cType ?? "O");
                dtls += "&option=" + "summary";
                dtls += "&cnd=";

                var uri1 = "http://api.example/adhoc/shop/getBooking.aspx?" + dtls;
                var content = await oClient.GetStringAsync(uri1);
                List<OrderDet> bookDet = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrderDet>>(content);

                // An empty list shows the no-bookings panel instead of the list.
                if (bookDet.LongCount() > 0)
                {
                    lstBook.ItemsSource = bookDet;
                    lstBook.IsVisible = true;
                    nocart.IsVisible = false;
                }
                else
                {
                    lstBook.IsVisible = false;
                    nocart.IsVisible = true;
                }
            }
            catch (Exception)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }

            // Runs after both success and the alert, so the loading popup is always hidden.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        async void Back_Tapped(Object sender, EventArgs e)
        {
            if (isTap) { return; }  // Check Tap
            isTap = true;
            await Navigation.PopModalAsync();
            isTap = false;
        }

        async void Cart_Clicked(Object sender, EventArgs e)
        {
            if (isTap) { return; }  // Check Tap
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }

        async void LstBook_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap) { return; }  // Check Tap
            isTap = true;
            OrderDet  items = e.Item as OrderDet;
            // Opens the detail page for the tapped row's ORDNO.
            await Navigation.PushAsync(new BookDetail(items.ORDNO));
            isTap = false;
        }

        void Home_Clicked(Object sender, EventArgs e)
        {
            if (isTap) { return; }  // Check Tap
            isTap = true;
            // Replaces the main page instead of pushing onto the stack, so the current navigation
            // stack is dropped.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
