/*
 * Shows the "new arrivals" product list, loaded from a backend over HTTP, along with a cart-count
 * badge. Products the user has not yet opened are highlighted. Opened product codes are kept in
 * the application properties under "newarvpcode" as one string with "`!~" between codes, so the
 * highlighting lasts across sessions. Tapping a product records its code and opens the detail page
 * with the full loaded list. The page's own search box narrows the list, and the back button
 * returns to the dashboard home.
 */
using FFImageLoading.Forms;
using Plugin.DeviceInfo;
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
    public partial class NewArrv : ContentPage
    {
        /// <summary>
        /// Shared by the item-tap and cart handlers, so a second tap while a modal page is being
        /// pushed does nothing.
        /// </summary>
        private bool isTap = false;

        /// <summary>
        /// Holds the same ProductDet objects that are bound at first load, so changes made here,
        /// such as clearing BACKCOLOR, show in the list. Searching filters this collection.
        /// </summary>
        private IList<ProductDet> _product;
        public NewArrv()
        {
            InitializeComponent();
            // Clearing the key means OnAppearing does not scroll until App.pKey is set again.
            App.pKey = "";
            GetProduct();
        }
        #region GetCart Cnt
        private async void GetCart()
        {
            try
            {
                // The badge is hidden first, so a failed request or parse leaves it hidden.
                fcart.IsVisible = false;
                var client = new HttpClient();
                var parms = "unid=" + App.pDeviceId;
                var res = await client.GetStringAsync("http://shop-backend.example/adhoc/ambikas/getCart.aspx?" + parms);

                var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(res);
                // Only the first row's CNT is read. For example, CNT "3" shows the badge with 3,
                // and "0" hides it.
                var cnt = short.Parse(list[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
                if (cnt != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception err)
            {
            }
        }
        #endregion
        protected override void OnAppearing()
        {
            GetCart();
            // The list is only scrolled after products have loaded and App.pKey holds a code. It
            // scrolls to the first product with that code.
            if (!string.IsNullOrWhiteSpace(App.pKey) && lstCatg.ItemsSource != null)
            {
                var view = _product.Where(c => c.PRD_CODE == App.pKey).ToList();
                if (view.Count != 0)
                {
                    var item = view.ElementAt(0);
                    lstCatg.ScrollTo(item, ScrollToPosition.Start, false);
                }
            }
            base.OnAppearing();
        }
        private async void GetProduct()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                var client = new HttpClient();
                var parms = "unid=" + App.pDeviceId;
                parms += "&ntype=" + "N";
                parms += "&subcatg=";
                var res = await client.GetStringAsync("http://shop-backend.example/adhoc/ambikas/getPrdList.aspx?" + parms);

                List<ProductDet> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductDet>>(res);

                string pcodes = "";
                if (Application.Current.Properties.ContainsKey("newarvpcode"))
                {
                    pcodes = Application.Current.Properties["newarvpcode"].ToString();
                }
                // A stored "A1`!~B2`!~" splits into A1, B2 and a trailing empty entry. When
                // nothing is stored, the only entry is empty, so every product counts as unopened.
                var pcd = pcodes.Split(new string[] { "`!~" }, StringSplitOptions.None).ToList();

                _product = new System.Collections.ObjectModel.ObservableCollection<ProductDet>(list);
                foreach (var lst in _product)
                {
                    // The main image always comes first. Up to three extra images follow, each
                    // added only when its flag is non-zero, with codes suffixed "_1" to "_3".
                    var _prdImg = new List<PrdImg>();
                    _prdImg.Add(new PrdImg { PRD_IMG = lst.IMG, PRD_CODE = lst.PRD_CODE, PRD_CODE1 = lst.PRD_CODE });
                    if (lst.IMGYESNO1 != 0)
                    {
                        _prdImg.Add(new PrdImg { PRD_IMG = lst.IMG1, PRD_CODE = lst.PRD_CODE + "_1" });
                    }
                    if (lst.IMGYESNO2 != 0)
                    {
                        _prdImg.Add(new PrdImg { PRD_IMG = lst.IMG2, PRD_CODE = lst.PRD_CODE + "_2" });
                    }
                    if (lst.IMGYESNO3 != 0)
                    {
                        _prdImg.Add(new PrdImg { PRD_IMG = lst.IMG3, PRD_CODE = lst.PRD_CODE + "_3" });
                    }
                    lst.PIMG = _prdImg;
                    // Products whose codes were not found in the stored list get the new-arrival
                    // colour.
                    if (!pcd.Contains(lst.PRD_CODE))
                    {
                        lst.BACKCOLOR = App.pNewArrColor;
                    }
                }
                lstCatg.ItemsSource = list;
            }
            catch (Exception)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            // The loading popup is hidden whether loading succeeded or failed.
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
        }
        private async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap) return;
            isTap = true;

            var details = e.Item as ProductDet;
            string pcd = "";
            if (Application.Current.Properties.ContainsKey("newarvpcode"))
            {
                pcd = Application.Current.Properties["newarvpcode"].ToString();
            }
            // The code is appended only if it is not stored already, so repeated taps do not
            // duplicate it. Each code ends with the separator.
            if (!string.IsNullOrWhiteSpace(pcd))
            {
                if (!Array.Exists(pcd.Split(new string[] { "`!~" }, StringSplitOptions.None), s => s.Equals(details.PRD_CODE)))
                {
                    pcd = pcd + details.PRD_CODE.ToString() + "`!~";
                }
            }
            else
            {
                pcd = pcd + details.PRD_CODE.ToString() + "`!~";
            }
            Application.Current.Properties["newarvpcode"] = pcd;
            // The code is saved before navigating, so it is kept even if the detail page never
            // returns.
            await Application.Current.SavePropertiesAsync();
            // Clearing the colour removes the highlight from this bound item straight away.
            details.BACKCOLOR = "";
            await Navigation.PushModalAsync(new NavigationPage(new PDetail(details.PRD_CODE, details.PRD_NAME, _product, true,"N")), false);
            isTap = false;
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Searching is ignored until products have loaded and the list is not empty.
            if (_product != null && _product.Count != 0)
            {
                 SearchText(e.NewTextValue);
            }
        }
        public async void SearchText(string searchText = null)
        {
            try
            {
                List<ProductDet> src;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Matching is a case-insensitive substring test on SEARCHTEXT or PRD_NAME. An
                    // empty or whitespace-only query restores the full list.
                    src = _product.Where(c => c.SEARCHTEXT.ToUpper().Contains(searchText.ToUpper()) || c.PRD_NAME.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    src = _product.ToList();
                }
                lstCatg.ItemsSource = src;
            }
            catch (Exception err)
            {
                await DisplayAlert(App.pTitle, err.Message, "Ok");
            }
        }
        #region TouchBack
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;

            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);

            isTap = false;
        }
        /// <summary>
        /// Returning true consumes the back press. Instead, the Dashboard that holds this page's
        /// NavigationPage is asked to show its home.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((Parent as NavigationPage).Parent as Dashboard).ShowHome();
            return true;
        }
        #endregion
    }
}
