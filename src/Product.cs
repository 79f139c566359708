/*
 * Shows the products of one category, fetched from a web endpoint and bound to one of two lists.
 * The constructor picks the path: type "N" runs GetRelated, which builds a grouped list from the
 * first fetch and a second fetch with type "R", while any other type runs GetProduct, which fills
 * a flat, searchable list. Both loaders give each product an image gallery (PIMG) and then hide
 * the loading popup. Every navigation handler shares the isTap flag, and App.pKey, set when a
 * flat-list item is tapped, lets OnAppearing scroll back to that product.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Product : ContentPage
    {
        /// <summary>
        /// Set before an awaited push or pop and cleared after it, so taps that arrive while a
        /// navigation is still running are ignored.
        /// </summary>
        bool isTap = false;
        /// <summary>
        /// Flat product list filled by GetProduct and read by search, by OnAppearing's scroll-back
        /// and by the detail page; GetRelated never sets it.
        /// </summary>
        private IList<ProductDet> _product;
        /// <summary>
        /// Category code taken from the first part of the constructor's code argument and sent as
        /// subcatg in every request.
        /// </summary>
        private string cCode;
        private string cType;
        private bool cModal;
        /// <summary>
        /// Builds the page without loading any data.
        /// </summary>
        public Product()
        {
            InitializeComponent();
            // With an empty key, OnAppearing does not scroll until a product on this page has been
            // tapped.
            App.pKey = "";
        }
        /// <summary>
        /// rType is sent as ntype, and rModal decides whether Back pops a modal page or a pushed
        /// page.
        /// </summary>
        public Product(string code, string rType, bool rModal = false)
        {
            InitializeComponent();
            App.pKey = "";
            // The code needs the "`!~" separator, or c[1] throws; for example "12`!~Shirts" gives
            // cCode "12" and the title "Shirts".
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = c[0];
            this.Title = c[1]; title1.Text = c[1]; // Category Name
            cType = rType; cModal = rModal;
            // The loaders are not awaited, so the constructor returns first, and the popup and
            // spinner stay up until the loader finishes.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            if (cType == "N")
            {
                lstProduct.IsVisible = false;
                lstrelated.IsVisible = true;
                GetRelated();
                searchbar.IsVisible = false;
            }
            else
            {
                lstrelated.IsVisible = false;
                lstProduct.IsVisible = true;
                searchbar.IsVisible = true;
                GetProduct();
            }
        }
        /// <summary>
        /// Any failure, whether network, parsing or an empty array, is swallowed, and because the
        /// button is hidden first it then stays hidden.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;
                var _client = new System.Net.Http.HttpClient();
                string loginData = "unid=" + App.pDeviceId;
                var jsonResult = await _client.GetStringAsync("http://catalog.example/adhoc/store/getCart.aspx?" + loginData);
                List<Dictionary<string, object>> details = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonResult);
                // The count comes from the CNT field of the first row of the returned JSON array.
                int cCount = short.Parse(details[0]["CNT"].ToString());
                cart.Text = cCount.ToString();
                if (cCount != 0)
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
        /// Refreshes the cart badge each time the page shows, then scrolls the last opened
        /// flat-list product into view without animation.
        /// </summary>
        protected override void OnAppearing()
        {
            GetCart();
            // The ItemsSource check makes sure GetProduct has finished binding before _product is
            // searched.
            if (!string.IsNullOrWhiteSpace(App.pKey) && lstProduct.ItemsSource != null)
            {
                // The code stored in App.pKey must be present in _product, since ElementAt(0) on
                // an empty result throws.
                var item = _product.Where(c => c.PRD_CODE == App.pKey).ElementAt(0);
                lstProduct.ScrollTo(item, ScrollToPosition.MakeVisible, false);
            }
            base.OnAppearing();
        }
        /// <summary>
        /// Requests the list by device id, type and category, builds each item's gallery and binds
        /// the list; on any failure it shows an alert, and the popup is hidden in both cases.
        /// </summary>
        private async void GetProduct()
        {
            try
            {
                var _client = new System.Net.Http.HttpClient();
                string loginData = "unid=" + App.pDeviceId;
                loginData += "&ntype=" + cType;
                loginData += "&subcatg=" + cCode.ToString();
                var jsonResult = await _client.GetStringAsync("http://catalog.example/adhoc/store//getPrdList.aspx?" + loginData);
                var details = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductDet>>(jsonResult);
                // The new collection holds the same objects as details, so the PIMG values set
                // below also appear in the list bound at the end.
                _product = new ObservableCollection<ProductDet> (details);
                foreach (var pd in _product)
                {
                    List<PrdImg> pl = new List<PrdImg>();
                    // The main image always comes first and is the only one with PRD_CODE1; extras
                    // get the suffixes _1 to _3 and are added only when their flag is nonzero, so
                    // IMGYESNO1=0 and IMGYESNO2=1 give the codes "A" and "A_2".
                    pl.Add(new PrdImg { PRD_IMG = pd.IMG, PRD_CODE = pd.PRD_CODE, PRD_CODE1 = pd.PRD_CODE });
                    if (pd.IMGYESNO1 != 0)
                    {
                        pl.Add(new PrdImg { PRD_IMG = pd.IMG1, PRD_CODE = pd.PRD_CODE + "_1" });
                    }
                    if (pd.IMGYESNO2 != 0)
                    {
                        pl.Add(new PrdImg { PRD_IMG = pd.IMG2, PRD_CODE = pd.PRD_CODE + "_2" });
                    }
                    if (pd.IMGYESNO3 != 0)
                    {
                        pl.Add(new PrdImg { PRD_IMG = pd.IMG3, PRD_CODE = pd.PRD_CODE + "_3" });
                    }
                    pd.PIMG = pl;
                }
                lstProduct.ItemsSource = details;
            }
            catch (Exception)
            {
                // The alert is not awaited, so the popup is hidden while the alert is still
                // showing.
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }
        /// <summary>
        /// An empty first fetch binds nothing and creates no groups; an empty second fetch leaves
        /// only the "New Arrivals" group.
        /// </summary>
        private async void GetRelated()
        {
            try
            {
                var _client = new System.Net.Http.HttpClient();
                string loginData = "unid=" + App.pDeviceId;
                loginData += "&ntype=" + cType;
                loginData += "&subcatg=" + cCode.ToString();
                var jsonResult = await _client.GetStringAsync("http://catalog.example/adhoc/store//getPrdList.aspx?" + loginData);
                List<ProductDet> details = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductDet>>(jsonResult);
                if (details.LongCount() != 0)
                {
                    List<ProductDetGrp> prd = new List<ProductDetGrp>();
                    ProductDetGrp firstGroup = new ProductDetGrp();
                    firstGroup.Heading = "New Arrivals";
                    firstGroup.HeadType = 1;
                    string pcodes = "";
                    // This stored value holds the codes the user has opened from the grouped list,
                    // each followed by "`!~", and it is written by Lstrelated_ItemTapped.
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("newarvpcode"))
                    {
                        pcodes = Xamarin.Forms.Application.Current.Properties["newarvpcode"].ToString();
                    }
                    // With no stored value, pcodes is empty, so no code matches and every product
                    // gets highlighted.
                    List<string> items = pcodes.Split(new string[] { "`!~" }, StringSplitOptions.None).ToList();
                    foreach (ProductDet pd in details)
                    {
                        // Products not yet opened get the new-arrival colour, while opened ones
                        // keep the colour the server sent.
                        if (!items.Contains(pd.PRD_CODE))
                        {
                            pd.BACKCOLOR = App.pNewArrColor;
                        }
                    }
                    foreach (ProductDet pFrst in details)
                    {
                        List<PrdImg> pl = new List<PrdImg>();
                        pl.Add(new PrdImg { PRD_IMG = pFrst.IMG, PRD_CODE = pFrst.PRD_CODE, PRD_CODE1 = pFrst.PRD_CODE });
                        if (pFrst.IMGYESNO1 != 0)
                        {
                            pl.Add(new PrdImg { PRD_IMG = pFrst.IMG1, PRD_CODE = pFrst.PRD_CODE + "_1" });
                        }
                        if (pFrst.IMGYESNO2 != 0)
                        {
                            pl.Add(new PrdImg { PRD_IMG = pFrst.IMG2, PRD_CODE = pFrst.PRD_CODE + "_2" });
                        }
                        if (pFrst.IMGYESNO3 != 0)
                        {
                            pl.Add(new PrdImg { PRD_IMG = pFrst.IMG3, PRD_CODE = pFrst.PRD_CODE + "_3" });
                        }
                        pFrst.PIMG = pl;
                        // SEARCHORD records the product's group; the tap handler matches it
                        // against HeadType to find which list to pass on.
                        pFrst.SEARCHORD = 1;
                        firstGroup.Add(pFrst);
                    }
                    prd.Add(firstGroup);
                    loginData = "unid=" + App.pDeviceId;
                    // The second request reuses the same client and category and changes only the
                    // type.
                    loginData += "&ntype=" + "R";  // For get Related Products
                    loginData += "&subcatg=" + cCode.ToString();
                    jsonResult = await _client.GetStringAsync("http://catalog.example/adhoc/store//getPrdList.aspx?" + loginData);
                    List<ProductDet> details1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductDet>>(jsonResult);
                    if (details1.LongCount() != 0)
                    {
                        ProductDetGrp relatedGroup = new ProductDetGrp();
                        relatedGroup.Heading = "Related Products";
                        relatedGroup.HeadType = 2;
                        foreach (ProductDet pSec in details1)
                        {
                            List<PrdImg> pl = new List<PrdImg>();
                            pl.Add(new PrdImg { PRD_IMG = pSec.IMG, PRD_CODE = pSec.PRD_CODE, PRD_CODE1 = pSec.PRD_CODE });
                            if (pSec.IMGYESNO1 != 0)
                            {
                                pl.Add(new PrdImg { PRD_IMG = pSec.IMG1, PRD_CODE = pSec.PRD_CODE + "_1" });
                            }
                            if (pSec.IMGYESNO2 != 0)
                            {
                                pl.Add(new PrdImg { PRD_IMG = pSec.IMG2, PRD_CODE = pSec.PRD_CODE + "_2" });
                            }
                            if (pSec.IMGYESNO3 != 0)
                            {
                                pl.Add(new PrdImg { PRD_IMG = pSec.IMG3, PRD_CODE = pSec.PRD_CODE + "_3" });
                            }
                            pSec.PIMG = pl;
                            pSec.SEARCHORD = 2;
                            relatedGroup.Add(pSec);
                        }
                        prd.Add(relatedGroup);
                    }
                    lstrelated.IsVisible = true;
                    lstrelated.ItemsSource = prd;
                }
            }
            catch (Exception)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }
        /// <summary>
        /// Search applies only to the flat list, because the search bar is hidden in grouped mode.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }
        /// <summary>
        /// Filters _product by SEARCHTEXT or PRD_NAME without regard to case, and blank text
        /// restores the full list; any exception, such as a null field, is shown in an alert.
        /// </summary>
        public async void SearchText(string searchText = null)
        {
            try
            {
                List<ProductDet> searchItem;
                // If searchText is empty then return all items
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    searchItem = _product.Where(c => c.SEARCHTEXT.ToUpper().Contains(searchText.ToUpper()) || c.PRD_NAME.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    searchItem = _product.ToList();
                }
                // if newValue is empty then make sure your view is notified for clear text      
                lstProduct.ItemsSource = searchItem;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }
        /// <summary>
        /// Stores the code so OnAppearing can scroll back, then passes the whole flat list to the
        /// detail page.
        /// </summary>
        private async void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            var pDet = e.Item as ProductDet;
            App.pKey = pDet.PRD_CODE;
            await Navigation.PushAsync(new PDetail(pDet.PRD_CODE, pDet.PRD_NAME, _product, false, ""));
            isTap = false;
        }
        /// <summary>
        /// Marks the tapped product as seen, saves that, clears its highlight and then opens its
        /// details with the list of its own group.
        /// </summary>
        private async void Lstrelated_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            List<ProductDetGrp> prd = lstrelated.ItemsSource as List<ProductDetGrp>;
            ProductDet details = e.Item as ProductDet;
            string pcode = "";
            #region Save to New Pref File
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("newarvpcode"))
            {
                pcode = Xamarin.Forms.Application.Current.Properties["newarvpcode"].ToString();
            }
            if (!string.IsNullOrWhiteSpace(pcode))
            {
                // A code is appended only when it is not already stored, so there are no
                // duplicates; for example, "A`!~" plus a tap on B gives "A`!~B`!~".
                if (!Array.Exists(pcode.Split(new string[] { "`!~" }, StringSplitOptions.None), s => s.Equals(details.PRD_CODE)))
                {
                    pcode += details.PRD_CODE + "`!~";
                }
            }
            else
            {
                pcode += details.PRD_CODE + "`!~";
            }
            Xamarin.Forms.Application.Current.Properties["newarvpcode"] = pcode;
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            // Clears the new-arrival colour on the tapped item object.
            details.BACKCOLOR = "";
            #endregion
            // Picks the group whose HeadType equals the item's SEARCHORD: 1 means New Arrivals and
            // 2 means Related Products.
            var selprd = prd.Where(c => c.HeadType == details.SEARCHORD).ToList().ElementAt(0);
            IList<ProductDet> _sprod = selprd.detail;
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            // "N" is passed only for items in the New Arrivals group.
            await Navigation.PushAsync(new PDetail(details.PRD_CODE, details.PRD_NAME, _sprod, false, details.SEARCHORD == 1 ? "N" : ""));
            isTap = false;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            // Opens the cart modally inside its own NavigationPage, without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }
        /// <summary>
        /// Pops the same kind of page this one was shown as, based on cModal.
        /// </summary>
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (cModal)
            {
                if (isTap == true)
                {
                    return;
                }
                isTap = true;
                await Navigation.PopModalAsync();
                isTap = false;
            }
            else
            {
                if (isTap == true)
                {
                    return;
                }
                isTap = true;
                await Navigation.PopAsync();
                isTap = false;
            }
        }

        /// <summary>
        /// Replaces the whole main page with the dashboard, which drops the navigation stack;
        /// nothing is awaited, so the flag is reset at once.
        /// </summary>
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            Xamarin.Forms.Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
