/*
 * Lists the children of a category from getCategory.aspx, filters them with a search box, and
 * opens the next level when one is tapped. The constructor splits its code argument into a code
 * and a title, stores the type and starts loading. The load fills both the list and _category,
 * which the search then filters. At type "S" a tap pushes SubSubCatg onto this navigation stack.
 * At other types a tap opens the product list modally, and a New Arrivals button opens that list's
 * new arrivals. Every navigating handler shares the isTap flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCatg : ContentPage
    {
        bool isTap = false;
        /// <summary>
        /// Full result of the last load. It is null until a load succeeds, which keeps the search
        /// box from filtering before data arrives.
        /// </summary>
        IList<Tables> _category;
        private string cCode;
        private string cType;

        /// <summary>
        /// Public construction always starts at the "S" level; other types are reachable only
        /// through the protected constructor, from derived pages.
        /// </summary>
        public SubCatg(string code, bool modal) : this(code, modal, "S")
        {
        }

        /// <summary>
        /// type "S": a category's sub-categories; "SS": a sub-category's sub-sub-categories.
        /// </summary>
        protected SubCatg(string code, bool modal, string type)
        {
            InitializeComponent();
            // code has the form code`!~title: "12`!~Kitchen" gives cCode 12 and the title Kitchen.
            // The separator must be present, since c[1] is read.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = c[0];
            Title = c[1];
            title1.Text = c[1];
            cType = type;
            // The New Arrivals button is shown only at the "SS" level.
            newarrv.IsVisible = cType == "SS";
            GetCategory();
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

        private async void GetCategory()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                // ntype sends this page's type, and cnd sends the parent code.
                parameters = parameters + "&ntype=" + cType;
                parameters = parameters + "&cnd=" + cCode;
                string url = "http://shop.example/adhoc/store/" + "getCategory.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var cItems = JsonConvert.DeserializeObject<List<Tables>>(response);
                // _category gets its own copy for searching, while the list first shows the parsed
                // rows directly.
                _category = new ObservableCollection<Tables>(cItems);
                lstCatg.ItemsSource = cItems;
            }
            catch (Exception)
            {

            }
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_category != null)
            {
                SearchText(e.NewTextValue);
            }
        }

        /// <summary>
        /// Matching ignores case by upper-casing both sides, and a null CATEGORY counts as empty,
        /// so "pan" finds "Frying Pans". Blank or whitespace text shows the whole loaded list
        /// again.
        /// </summary>
        public async void SearchText(string searchText = null)
        {
            try
            {
                List<Tables> _cashCategory;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    _cashCategory = _category.Where(c => (c.CATEGORY ?? "").ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    _cashCategory = _category.ToList();
                }
                lstCatg.ItemsSource = _cashCategory;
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
            var t = e.Item as Tables;
            if (cType == "S")
            {
                // Passes the tapped row's code and name joined by the same separator the
                // constructor splits on.
                await Navigation.PushAsync(new SubSubCatg(t.CCODE + "`!~" + t.CATEGORY, false));
            }
            else
            {
                // At levels other than "S", a tap opens Product with "I" in a modal
                // NavigationPage, without animation.
                await Navigation.PushModalAsync(new NavigationPage(new Product(t.CCODE + "`!~" + t.CATEGORY, "I", true)), false);
            }
            isTap = false;
        }

        private async void NewArrv_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // Product gets this page's own code, titled New Arrivals, with type "N".
            await Navigation.PushModalAsync(new NavigationPage(new Product(cCode + "`!~" + "New Arrivals", "N", true)), false);
            isTap = false;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap == true) { return; }
            isTap = true;
            // Pushed from SubCatg, or the root of a modal NavigationPage (Category).
            if (Navigation.NavigationStack.Count > 1)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PopModalAsync();
            }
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
            // Making a new Dashboard the main page drops this page, any modal pages and the tab
            // stacks.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
