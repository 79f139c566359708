/*
 * A product search page that also shows a cart badge, backed by two HTTP endpoints keyed by the
 * device id. Each time the page appears it fetches the cart count and shows the badge only when
 * the count is nonzero. A search sends the trimmed-check text, wraps any results in one group
 * headed "Products" for a grouped list, or shows the no-results view instead. Tapping the cart or
 * a product opens a modal page, and the shared isTap flag drops further taps until that push
 * finishes.
 */
using System;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Web;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        /// <summary>
        /// Set while a modal push is in progress so that double taps on the cart or a product do
        /// not open two pages.
        /// </summary>
        private bool isTap;
        public Search()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            // GetCart is async void and not awaited, so the base call runs before the count
            // arrives.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;

                var _client = new HttpClient();
                string param;
                param = "unid=" + App.pDeviceId;
                var response = await _client.GetStringAsync("http://store-api.example/adhoc/shop/getCart.aspx?" + param);
                var records = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The count comes from the first record's CNT field; a response like [{"CNT":"3"}]
                // shows "3" and makes the badge visible.
                int count = short.Parse(records[0]["CNT"].ToString());
                cart.Text = count.ToString();
                if (count==0)
                {
                    fcart.IsVisible = false;
                }
                else
                {
                    fcart.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
            }
        }
        async void Search_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(searchText.Text))
                {
                    await DisplayAlert(App.pTitle, "Please enter Search Text.", "Ok");
                    searchText.Focus();
                    return;
                }
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;
                var _client = new HttpClient();
                string param;
                param = "unid=" + App.pDeviceId;
                // The text is URL-encoded so characters such as spaces or "&" stay inside the cnd
                // value; "a&b" is sent as "a%26b".
                param = param + "&cnd=" + HttpUtility.UrlEncode(searchText.Text);
                var response = await _client.GetStringAsync("http://store-api.example/adhoc/shop/Miscsearch.aspx?" + param);
                var products = JsonConvert.DeserializeObject<List<ProductDet>>(response);
                if (products.LongCount() != 0)
                {
                    List<ProductDetGrp> groups = new List<ProductDetGrp>();
                    if (products.Count != 0)
                    {
                        ProductDetGrp group = new ProductDetGrp();
                        group.Heading = "Products";
                        foreach (var item in products)
                        {
                            group.Add(item);
                        }
                        groups.Add(group);
                    }
                    // The item source is a List<ProductDetGrp>, and LstProduct_ItemTapped casts it
                    // back to that type to read the first group.
                    lstProduct.ItemsSource = groups;
                    lstProduct.IsVisible = true;
                    nodet.IsVisible = false;
                }
                else
                {
                    lstProduct.IsVisible = false;
                    nodet.IsVisible = true;
                }
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
            catch (Exception ex)
            {
                // Any failure in the request or parsing hides the spinner and the list before the
                // alert.
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
                lstProduct.IsVisible = false;
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
        }
        async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }
        async void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap) return;
            isTap = true;
            var product = e.Item as ProductDet;
            var groups = lstProduct.ItemsSource as List<ProductDetGrp>;
            // The tapped item's code and name are passed along with the first group's detail as a
            // list.
            await Navigation.PushModalAsync(new NavigationPage(new PDetail(product.PRD_CODE, product.PRD_NAME, groups.ElementAt(0).detail.ToList(), true, "M")), false);
            isTap = false;
        }
        /// <summary>
        /// Returning true stops the default back action; instead, the Dashboard that owns this
        /// page's NavigationPage switches to its home view.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((Parent as NavigationPage).Parent as Dashboard).ShowHome();
            return true;
        }
    }
}
