/*
 * Loads a store's category list for this device from a web service, arranges it into up to two
 * headed groups, and lets the user filter those groups by text and open a subcategory. Each time
 * the page appears it starts three independent requests, keyed by App.pDeviceId: categories,
 * banner products and the cart count. Only the category request hides the loading popup when it
 * finishes. Tap handlers share the isTap flag, so a tap that arrives while another navigation is
 * being awaited is ignored. _groups keeps the unfiltered grouping that SearchText rebuilds its
 * results from.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using PelmeLin.Services;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Category : ContentPage
    {
        /// <summary>
        /// Set before an awaited navigation and cleared after it, so repeated taps during a push or
        /// pop are dropped.
        /// </summary>
        bool isTap = false;
        IList<Tables> _category;
        /// <summary>
        /// Last grouping built by GetCategory; stays null until a load succeeds, and SearchText
        /// does nothing while it is null.
        /// </summary>
        List<TablesGrp> _groups;
        private string cBannerPrd = "";
        /// <summary>
        /// Numeric code parsed from the first part of the constructor argument.
        /// </summary>
        int cCode = 0;
        public Category()
        {
            InitializeComponent();
            Title = Application.Current.Properties[App.pAppName + "_username"].ToString();
            title1.Text = Application.Current.Properties[App.pAppName + "_username"].ToString();
        }

        public Category(string code)
        {
            InitializeComponent();
            Title = Application.Current.Properties[App.pAppName + "_username"].ToString();
            title1.Text = Application.Current.Properties[App.pAppName + "_username"].ToString();
            // The argument has the form "code`!~name". For example, "12`!~Snacks" gives cCode 12
            // and the title "Snacks". A non-numeric first part makes int.Parse throw, and a string
            // without the separator leaves c[1] out of range.
            string[] c = (code).Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = int.Parse(c[0]);
            Title = c[1];
            title1.Text = c[1];
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        protected override void OnAppearing()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // These are async void calls, so each starts and returns at its first await; their
            // completion order is not fixed.
            GetCategory();
            GetBanner();
            GetCart();
            base.OnAppearing();
        }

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
                // The count comes from the first row's CNT. An empty list, or a value outside the
                // short range, throws, and the catch leaves the cart badge hidden as set above.
                int tCount = short.Parse(cItems[0]["CNT"].ToString());
                cart.Text = tCount.ToString();
                if (tCount != 0) { fcart.IsVisible = true; } else { fcart.IsVisible = false; }
            }
            catch (Exception)
            {

            }
        }

        private async void GetBanner()
        {
            try
            {
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                string url = "http://shop.example/adhoc/store/" + "getBanner.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var cItems = JsonConvert.DeserializeObject<List<ProductDet>>(response);
                // The banner is shown only when at least one product comes back; on a failed
                // request its visibility is left as it was.
                if (cItems.Count != 0)
                {
                    banner.IsVisible = true;
                    banner.ItemsSource = cItems;
                }
                else
                {
                    banner.IsVisible = false;
                }
            }
            catch (Exception)
            {

            }
        }

        private async void GetCategory()
        {
            try
            {
                HttpClient client = new HttpClient();

                string parameters = "unid=" + App.pDeviceId;
                parameters = parameters + "&ntype=" + "I";
                string url = "http://shop.example/adhoc/store/" + "/" + "getCategory.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var cItems = JsonConvert.DeserializeObject<List<Tables>>(response);
                _category = new ObservableCollection<Tables>();

                List<TablesGrp> groups = new List<TablesGrp>();

                // Rows with ORD 1 are items, and the row with ORD 0 and the same FAVORDER supplies
                // the heading. For example, {ORD 0, FAVORDER 1, "Fresh"} and {ORD 1, FAVORDER 1,
                // "Milk"} produce a group "Fresh" holding Milk. If items exist but no heading row
                // does, ElementAt(0) throws and the alert is shown. Rows with any FAVORDER other
                // than 1 or 2 are not shown.
                List<Tables> iOrd = cItems.Where(c => c.FAVORDER == 1 && c.ORD == 1).ToList();

                if (iOrd.Count != 0)
                {
                    var group1 = new TablesGrp();
                    group1.Heading = cItems.Where(c => c.ORD == 0 && c.FAVORDER == 1).ElementAt(0).CATEGORY;
                    foreach (var h in iOrd)
                    {
                        group1.Add(h);
                        _category.Add(h);
                    }
                    groups.Add(group1);
                }                  

                var iOrd1 = cItems.Where(c => c.FAVORDER == 2 && c.ORD == 1).ToList();
                if (iOrd1.Count != 0)
                {
                    var group2 = new TablesGrp();
                    group2.Heading = cItems.Where(c => c.ORD == 0 && c.FAVORDER == 2).ElementAt(0).CATEGORY;
                    foreach (var h in iOrd1)
                    {
                        group2.Add(h);
                        _category.Add(h);
                    }
                    groups.Add(group2);
                }                   

                _groups = groups;
                lstCatg.ItemsSource = groups;
            }
            catch (Exception)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            // Runs after both success and failure, so the popup never stays up once the category
            // request ends.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }

        public async void SearchText(string searchText = null)
        {
            try
            {
                if (_groups == null) { return; }
                var filteredGroups = new List<TablesGrp>();
                // The match is case-insensitive through ToUpper on both sides: "mil" matches
                // "Milk". Groups with no matches are kept with only their heading. Empty or
                // whitespace-only text restores the full grouping.
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    foreach (var g in _groups)
                    {
                        var fg = new TablesGrp() { Heading = g.Heading };
                        // A row with a null CATEGORY throws here, and its message is shown by the
                        // catch.
                        fg.AddRange(g.Where(c => c.CATEGORY.ToUpper().Contains(searchText.ToUpper())));
                        filteredGroups.Add(fg);
                    }
                }
                else
                {
                    filteredGroups = _groups;
                }
                lstCatg.ItemsSource = filteredGroups;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }


        private async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            var item = e.Item as Tables; 
            // Heading rows (ORD 0) do nothing. Item rows open SubCatg with the same "code`!~name"
            // format this page's constructor parses.
            if (item.ORD != 0)
            {
                await Navigation.PushModalAsync(new NavigationPage(new SubCatg(item.CCODE + "`!~" + item.CATEGORY, true)), false);
            }
            isTap = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // The dialog runs on the main thread after this method has already returned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");
                if (result)
                {
                    // The null-conditional call means nothing happens if no ICloseApplication
                    // implementation is registered.
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });

            // Returning true consumes the back press, so the page stays put unless the user
            // confirms the exit.
            return true;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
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

        async void OpenWhatsapp(object sender, EventArgs e)
        {
            try
            {
                HttpClient client = new HttpClient();
                string parameters = "type=" + "N";
                string url = "http://shop.example/adhoc/store/" + "GetDetails.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var cItems = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The number is built as "91" followed by the first row's SMSNO.
                var whatsappUri = new Uri("whatsapp://send?phone=" + "91" + cItems[0]["SMSNO"].ToString());
                await Launcher.OpenAsync(whatsappUri);
            }
            catch (Exception)
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // Replaces the application's main page instead of pushing, so the modal stack that led
            // here is discarded.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }

        private async void OpenBanner(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // Reads the banner's current SelectedItem and opens SubSubCatg with "CODE`!~SUBCATG",
            // using an animated push.
            ProductDet pConfig = banner.SelectedItem as ProductDet;
            await Navigation.PushModalAsync(new NavigationPage(new SubSubCatg(pConfig.CODE + "`!~" + pConfig.SUBCATG, false)), true);
            isTap = false;
        }
    }
}
