/*
 * Shows catalog products as swipeable cards, with an image slider for the current card, a
 * specification panel and a booking panel that adds the product to a server-side cart. The
 * constructors store the product code, name and an optional preloaded list. GetProduct then fills
 * _product, either from that list (type "M") or from a getProducts request (type "B"), binds it to
 * cview and selects the card whose code matches. Handlers that act on the current product read
 * _product at cview.SelectedIndex, so they depend on that list staying in step with the cards. The
 * cart badge is re-read from the server each time the page appears and after every save attempt.
 */
using Newtonsoft.Json;

using PanCardView;
using PanCardView.EventArgs;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Web;
using Plugin.Media;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDetail : ContentPage
    {
        /// <summary>
        /// Set while a navigation call is awaited; the navigation handlers return early while it is
        /// true, so a double tap cannot push or pop twice.
        /// </summary>
        private bool isTap;
        /// <summary>
        /// Used only by Save_Clicked; the other requests create a local client of the same name.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Code of the card to select first. GetProduct compares it without regard to case and
        /// sends it as the cnd parameter for type "B".
        /// </summary>
        private string prd_code;
        private string prd_name;
        /// <summary>
        /// Chooses how GetProduct fills _product: "M" builds slides for the passed list, and "B"
        /// fetches the list. "N" also makes Cview_ItemAppearing record viewed codes. Any other
        /// value binds the passed list as it is.
        /// </summary>
        private string cType = "";
        /// <summary>
        /// Card source for cview, so an index into this list is the same as a card index.
        /// </summary>
        private IList<ProductDet> _product;
        /// <summary>
        /// True when the page was shown modally; Back_Tapped uses it to choose PopModalAsync or
        /// PopAsync.
        /// </summary>
        private bool cModal;

        public PDetail()
        {
            InitializeComponent();
            // The templates are assigned before any ItemsSource, because every other constructor
            // chains to this one first.
            cview.ItemTemplate = new DataTemplate(LoadProductTemplate);
            slider.ItemTemplate = SliderTemplate();
        }
        /// <summary>
        /// With this overload cType stays "" and _product stays null, so GetProduct returns without
        /// binding any cards.
        /// </summary>
        public PDetail(string code, string name) : this()
        {
            prd_code = code;
            prd_name = name;
            specification.IsVisible = false;
            GetProduct();
        }

        /// <summary>
        /// rModal and rType default to a pushed page with no load mode, in which case rProduct is
        /// bound without building image slides.
        /// </summary>
        public PDetail(string code, string name, IList<ProductDet> rProduct, bool rModal = false, string rType = "") : this()
        {
            prd_code = code;
            prd_name = name;
            specification.IsVisible = false;
            _product = rProduct;
            cModal = rModal;
            cType = rType;
            GetProduct();
        }

        protected override void OnAppearing()
        {

            // Runs on every appearance, including returning from pages pushed from here, so the
            // badge count is fetched again each time.
            GetCart();
            base.OnAppearing();
        }

        /// <summary>
        /// async void because the constructors cannot await it. Its result arrives only through
        /// cview.ItemsSource and the selected index, set after any fetch completes.
        /// </summary>
        private async void GetProduct()
        {

            if (cType == "M")
            {

                try
                {


                    // Each product's slide list always starts with the main image, the only slide
                    // that also carries PRD_CODE1. An extra image is added only when its flag is
                    // nonzero, with the code suffixed. Example: flags 1, 0, 1 give three slides
                    // coded X, X_1 and X_3.
                    foreach (ProductDet pm in _product)
                    {
                        List<PrdImg> pim = new List<PrdImg>();
                        pim.Add(new PrdImg { PRD_IMG = pm.IMG, PRD_CODE = pm.PRD_CODE, PRD_CODE1 = pm.PRD_CODE });
                        if (pm.IMGYESNO1 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG1, PRD_CODE = pm.PRD_CODE + "_1" });
                        }
                        if (pm.IMGYESNO2 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG2, PRD_CODE = pm.PRD_CODE + "_2" });
                        }
                        if (pm.IMGYESNO3 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG3, PRD_CODE = pm.PRD_CODE + "_3" });
                        }
                        pm.PIMG = pim;
                    }

                   
                }
                catch (Exception )
                {
                    // Any exception while building the slides drops the whole list, so the null
                    // check below leaves the page empty.
                    _product = null;
                }

            }

            if (cType == "B")
            {
                try
                {
                    
                    HttpClient _client = new HttpClient();
                    
                    // The query carries the device id, the product code as cnd, and type=B.
                    var parameters = "unid=" + App.pDeviceId ;
                    parameters += "&cnd=" + prd_code;
                    parameters += "&type=B";
                    var url = "http://catalog-api.example/adhoc/ambikas/getProducts.aspx?" + parameters;


                    string results = await _client.GetStringAsync(url);
                    // The response is expected to be a JSON array of ProductDet, and each one gets
                    // its slide list in the same way as the "M" branch.
                    _product = JsonConvert.DeserializeObject<List<ProductDet>>(results);
                    foreach (ProductDet pm in _product)
                    {
                        List<PrdImg> pim = new List<PrdImg>();
                        pim.Add(new PrdImg { PRD_IMG = pm.IMG, PRD_CODE = pm.PRD_CODE, PRD_CODE1 = pm.PRD_CODE });
                        if (pm.IMGYESNO1 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG1, PRD_CODE = pm.PRD_CODE + "_1" });
                        }
                        if (pm.IMGYESNO2 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG2, PRD_CODE = pm.PRD_CODE + "_2" });
                        }
                        if (pm.IMGYESNO3 != 0)
                        {
                            pim.Add(new PrdImg { PRD_IMG = pm.IMG3, PRD_CODE = pm.PRD_CODE + "_3" });
                        }
                        pm.PIMG = pim;
                    }

                    

                }
                catch (Exception)
                {

                }
            }




            // _product is null here when no list was passed and no fetch succeeded, or when the
            // "M" loop failed. The cards then stay unbound.
            if (_product == null)
            {
                return;
            }
            cview.ItemsSource = _product;

            // Every matching product is visited, so with duplicate codes the last match wins.
            // Example: prd_code "ab12" matches "AB12". With no match, SelectedIndex is left as the
            // view sets it.
            foreach (ProductDet p in _product.Where(c => c.PRD_CODE.ToUpper().Equals(prd_code.ToUpper())).ToList())
            {
                int seldt = _product.IndexOf(p);
                cview.SelectedIndex = seldt;
                Title = p.PRD_NAME;
                title1.Text = p.PRD_NAME;
            }



        }

      

        /// <summary>
        /// Updates both titles and App.pKey from the product the swipe event carries.
        /// </summary>
        private void Cview_ItemSwiped(CardsView view, ItemSwipedEventArgs e)
        {
            ProductDet details = e.Item as ProductDet;
            Title = details.PRD_NAME;
            title1.Text = details.PRD_NAME;
            App.pKey = details.PRD_CODE;

        }

        /// <summary>
        /// Fires when a card becomes current. The slider source is cleared before the new card's
        /// PIMG is assigned, so it rebuilds for that product's images.
        /// </summary>
        private void Cview_ItemAppearing(CardsView view, ItemAppearingEventArgs e)
        {
            slider.ItemsSource = null;
            ProductDet details=  e.Item as ProductDet;
            Title = details.PRD_NAME;
            title1.Text = details.PRD_NAME;
            view.ForceLayout();
            slider.ItemsSource = details.PIMG;
            App.pKey = details.PRD_CODE;

            // For type "N", viewed codes are kept in the persistent property "newarvpcode" as one
            // string, with "`!~" after each code. Example: "A1`!~" plus B2 gives "A1`!~B2`!~".
            // Viewing A1 again changes nothing, because splitting yields "A1", "B2" and "" and A1
            // is found.
            if (cType =="N")
            {
                string remcode = "";
                if (Application.Current.Properties.ContainsKey("newarvpcode"))
                {
                    remcode = Application.Current.Properties["newarvpcode"].ToString();
                }


                if (!string.IsNullOrWhiteSpace(remcode))
                {
                    if (!Array.Exists(remcode.Split(new string[] { "`!~" }, StringSplitOptions.None), s => s.Equals(details.PRD_CODE)))
                    {
                        remcode += details.PRD_CODE + "`!~";
                    }
                }
                else
                {
                    remcode += details.PRD_CODE + "`!~";
                }


                Application.Current.Properties["newarvpcode"] = remcode;

                // Not awaited, so the page goes on before the properties are written to storage.
                Application.Current.SavePropertiesAsync();

                // Clears the product's BACKCOLOR once its code is recorded.
                details.BACKCOLOR = "";
            }
           

        }

        /// <summary>
        /// Opens the specification panel for the card at cview.SelectedIndex. Every label is
        /// blanked first, so no value from an earlier product survives a field that is then hidden.
        /// </summary>
        void MoreDetails_Clicked(System.Object sender, System.EventArgs e)
        {
            specification.IsVisible = true;
            phead.Text = "";
            psubcatg.Text = "";
            psubsubcatg.Text = "";
            pcatg.Text = "";
            pprd_code.Text = "";
            prate.Text = "";
            pmcarton.Text = "";
            ppacking.Text = "";
            pmoq.Text = "";
            pprd_unit.Text = "";
            pprd_desc.Text = "";
            pmrp.Text = "";
            pdisc.Text = "";
            pyoutube.Text = "";
            ProductDet p = _product.ElementAt(cview.SelectedIndex);
            phead.Text = p.PRD_NAME;
            pprd_code.Text = p.PRD_CODE;
            psubcatg.Text = p.SUBCATG;
            psubsubcatg.Text = p.SUBSUBCATG;
            pcatg.Text = p.CATEGORY;
            if (string.IsNullOrWhiteSpace(p.MCARTON.ToString()))
            {
                mcart.IsVisible = false;
                mcart1.IsVisible = false;
            }
            else
            {
                mcart.IsVisible = true;
                mcart1.IsVisible = true;
                pmcarton.Text = p.MCARTON.ToString();
                pmcarton.IsVisible = true;
            }
            // A zero value hides both its caption and value rows (for example mrate and mrate1).
            // Otherwise a RATE of 12.5 shows as "₹ 12.50".
            if (p.RATE == 0)
            {
                mrate.IsVisible = false;
                mrate1.IsVisible = false;
            }
            else
            {
                mrate.IsVisible = true;
                mrate1.IsVisible = true;
                prate.Text = "₹ " + (p.RATE).ToString("0.00;;#");
                prate.IsVisible = true;
            }

            // MRP follows the same rule and format as RATE.
            if (p.MRP == 0)
            {
                mmrp.IsVisible = false;
                mmrp1.IsVisible = false;
            }
            else
            {
                mmrp.IsVisible = true;
                mmrp1.IsVisible = true;
                pmrp.Text = "₹ " + (p.MRP).ToString("0.00;;#");
                pmrp.IsVisible = true;
            }

            // DISC 5 shows as "5.00 %", and zero hides the row pair.
            if (p.DISC == 0)
            {
                mdisc.IsVisible = false;
                mdisc1.IsVisible = false;
            }
            else
            {
                mdisc.IsVisible = true;
                mdisc1.IsVisible = true;
                pdisc.Text = (p.DISC).ToString("0.00") + " %";
                pdisc.IsVisible = true;
            }

            // A zero MOQ hides the row pair; otherwise it prints as a plain integer.
            if (p.MOQ == 0)
            {
                mmoq.IsVisible = false;
                mmoq1.IsVisible = false;
            }
            else
            {
                mmoq.IsVisible = true;
                mmoq1.IsVisible = true;
                pmoq.Text = p.MOQ.ToString();
                pmoq.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(p.INNERPACK.ToString()))
            {
                ppacking.IsVisible = false;
            }
            else
            {
                ppacking.Text = p.INNERPACK.ToString();
                ppacking.IsVisible = true;
            }
            // Text fields hide only their value label when they are empty or whitespace.
            if (string.IsNullOrWhiteSpace(p.PRD_UNIT))
            {
                pprd_unit.IsVisible = false;
            }
            else
            {
                pprd_unit.Text = p.PRD_UNIT;
                pprd_unit.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(p.PRD_SPEC))
            {
                pprd_desc.IsVisible = false;
            }
            else
            {
                pprd_desc.Text = p.PRD_SPEC;
                pprd_desc.IsVisible = true;
            }

            // The YouTube row appears only when a link exists; OnYoutube opens whatever text this
            // label holds.
            if (string.IsNullOrWhiteSpace(p.YOUTUBE))
            {
                pytb.IsVisible = false;
            }
            else
            {
                pytb.IsVisible = true;
                pyoutube.Text = p.YOUTUBE;
            }



        }

        /// <summary>
        /// The badge is hidden first and shown only for a nonzero count read from the CNT field of
        /// the first array element. A network error, an empty array or a failed parse goes to the
        /// catch with the badge still hidden. Int16.Parse also throws for counts above 32767.
        /// </summary>
        private async void GetCart()
        {
            int cnt = 0;
            try
            {
                fcart.IsVisible = false;
                HttpClient _client = new HttpClient();

                var parameters = "unid=" + App.pDeviceId;


                var url = "http://catalog-api.example/adhoc/ambikas/getCart.aspx?" + parameters;

                string results = await _client.GetStringAsync(url);

                var jsonResults = JsonConvert.
                    DeserializeObject<List<Dictionary<string, object>>>(results);
                cnt = Int16.Parse(jsonResults[0]["CNT"].ToString());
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
            catch (Exception)
            {

            }
            


        }

        /// <summary>
        /// Closes both overlay panels at once.
        /// </summary>
        void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            specification.IsVisible = false;
            booking.IsVisible = false;
        }

        private async void OnYoutube(object sender, EventArgs e)
        {
            // The label text is passed as the URI to open.
            await Launcher.OpenAsync(pyoutube.Text);
        }

        /// <summary>
        /// The hardware back button closes the specification panel first, then the booking panel.
        /// Only when both are hidden does it fall through to the default back behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            if (specification.IsVisible == true)
            {

                specification.IsVisible = false;
              return true;
            }
            if (booking.IsVisible == true)
            {
                booking.IsVisible = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Asks chkProduct whether the current product can be booked. Status 1 opens the prefilled
        /// booking panel, 2 means it is already in the cart, 3 is a failure, and any other value
        /// points to the subscription. A status that cannot be parsed as a byte ends in the catch.
        /// </summary>
        async void BookNow_Clicked(System.Object sender, System.EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    ProductDet details = _product.ElementAt(cview.SelectedIndex);
                    HttpClient _client = new HttpClient();

                    var parameters = "unid=" + App.pDeviceId + "&prd_code=" + details.PRD_CODE;


                    var url = "http://catalog-api.example/adhoc/ambikas//chkProduct.aspx?" + parameters;

                    string results = await _client.GetStringAsync(url);

                    var jsonResults = JsonConvert.
                        DeserializeObject<List<Dictionary<string, object>>>(results);

                    byte result = byte.Parse(jsonResults[0]["status"].ToString());

                    switch (result)
                    {
                        case 1:
                            booking.IsVisible = true;


                            // The fields are cleared before they are refilled so nothing from an
                            // earlier product remains.
                            prdcode.Text = "";
                            prdname.Text = "";
                            prd_unit.Text = "";
                            rate.Text = "";
                            qty.Text = "";
                            rt.Text = "";
                            amt.Text = "";
                            remarks.Text = "";
                            moq.Text = "";
                            prdcode.Text = details.PRD_CODE;
                            prdname.Text = details.PRD_NAME;
                            prd_unit.Text = details.PRD_UNIT;
                            // rate and moq hold raw numbers that Qty_TextChanged and Save_Clicked
                            // parse back; rt is only for display.
                            rate.Text = details.RATE.ToString();
                            moq.Text = details.MOQ.ToString();
                            rt.Text = details.PRD_UNIT + " @ ₹ " + details.RATE.ToString("0.00;;#") + "/-";
                            amt.Text = "= ₹ 0.00";

                            qty.Focus();
                            break;

                        case 2:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Item already exists in the cart. Kindly go to your cart and modify the quantity instead");
                            break;

                        case 3:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                            break;

                        default:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Please check your subscription status.");
                            break;
                    }
                }
                catch (Exception)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                }

            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("No Net Connection.");
            }

        }

        /// <summary>
        /// The button is disabled at once so repeated taps cannot send duplicate saves, and every
        /// exit path enables it again.
        /// </summary>
        async void Save_Clicked(System.Object sender, System.EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            // Quantity must parse as an int, so decimals and blank input stop here.
            if (string.IsNullOrWhiteSpace(qty.Text) || !int.TryParse(qty.Text, out _))
            {
                await DisplayAlert(App.pTitle, "Please enter Quantity.", "Ok");
                qty.Focus();
                ((Button)sender).IsEnabled = true;
                return;
            }

            int nqty = 0;
            int.TryParse(qty.Text, out nqty);
            int nmoq = 0;
            int.TryParse(moq.Text, out nmoq);

            // Example with moq 6: quantity 4 is rejected as below the minimum, 10 as not a
            // multiple, and 12 is accepted. When moq parses as 0, quantity 0 passes and negatives
            // fail this check.
            if (nqty < nmoq )
            {
                DependencyService.Get<IMessage>().ShortAlert("Minimum order quantity for this product is " + moq.Text + ". Please add more quantity");
                ((Button)sender).IsEnabled = true;
                return;
            }

            // Skipping the multiple check when nmoq is 0 avoids a modulo by zero.
            if (nmoq != 0 )
            {
                if (nqty % nmoq != 0)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Enter Quantity in Multiple of " + nmoq.ToString());
                    ((Button)sender).IsEnabled = true;
                    return;
                }
            }
            
            

            

            // Text fields are URL-encoded; quantity has already been checked as an int, and rate
            // is sent as stored in its label.
            var parameters = "unid=" + App.pDeviceId;
            parameters = parameters + "&prd_name=" +HttpUtility.UrlEncode(prdname.Text);
            parameters = parameters + "&remarks=" + HttpUtility.UrlEncode(remarks.Text);
            parameters = parameters + "&quantity=" + qty.Text;
            parameters = parameters + "&rate=" + rate.Text;
            parameters = parameters + "&prd_code=" + HttpUtility.UrlEncode(prdcode.Text);
            parameters = parameters + "&prd_unit=" + HttpUtility.UrlEncode(prd_unit.Text);
            
            var url = "http://catalog-api.example/adhoc/ambikas//SaveCart.aspx?" + parameters;

            try
            {
                string results = await _client.GetStringAsync(url);

                var jsonResults = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(results);

                // Result 0 means an invalid user, 1 success and 2 already in the cart. Any other
                // value is reported as a failure.
                byte result = byte.Parse(jsonResults[0]["result"].ToString());

                switch (result)
                {
                    case 0:
                        DependencyService.Get<IMessage>().ShortAlert("Invalid User. Please check your subscription!");
                        break;

                    case 1:
                        DependencyService.Get<IMessage>().ShortAlert("Booking Done Successfully!");
                        break;

                    case 2:
                        DependencyService.Get<IMessage>().ShortAlert("Item already exists in the cart. Kindly go to your cart and modify the quantity instead.");
                        break;

                    default:
                        DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                        break;
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
            }
            // The cart count is refreshed and the panel closed whether the save succeeded, was
            // refused or threw.
            GetCart();
            ((Button)sender).IsEnabled = true;
            booking.IsVisible = false;

        }

        /// <summary>
        /// Recomputes the line amount on every keystroke as quantity times rate, treating
        /// unparsable input as 0. Example: quantity "3" and rate "12.5" give "= ₹ 37.50".
        /// </summary>
        void Qty_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            float a = 0;
            float b = 0;
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                float.TryParse(e.NewTextValue, out a);
            }
            if (!string.IsNullOrWhiteSpace(rate.Text))
            {
                float.TryParse(rate.Text, out b);
            }

            float c = a * b;
            amt.Text = "= ₹ " + c.ToString("0.00");
        }

        /// <summary>
        /// Maps the slider position to an image. Positions 1 to 3 take IMG1 to IMG3 with a suffixed
        /// code, and any other position takes the main image with the plain code. The single image
        /// is then opened in ProductImg.
        /// </summary>
        private async void Slide_Tapped(System.Object sender, System.EventArgs e)
        {
            int slide = slider.SelectedIndex;
            ProductDet details = _product.ElementAt(cview.SelectedIndex);
            List<PrdImg> _prd = new List<PrdImg>();
            string imagename = "";
            string pcode = "";
            pcode = details.PRD_CODE;
            switch (slide)
            {
                case 1:
                    imagename = details.IMG1;
                    pcode += "_1";
                    break;
                case 2:
                    imagename = details.IMG2;
                    pcode += "_2";
                    break;
                case 3:
                    imagename = details.IMG3;
                    pcode += "_3";
                    break;
                default:
                    imagename = details.IMG;
                    break;
            }
            _prd.Add(new PrdImg
            {
                PRD_IMG = imagename,
                PRD_CODE =pcode
            });
            // The guard comes after the list is built, so a second tap only wastes that work and
            // pushes nothing.
            if (isTap) return;
            isTap = true;
            await Navigation.PushAsync(new ProductImg(details.PRD_CODE, details.PRD_NAME, _prd));

            isTap = false;
        }

        private async void Cart_Clicked(object sender, System.EventArgs e)
        {
            if (isTap) return;
            isTap = true;
            // Cart is wrapped in a NavigationPage so it has its own stack, and it is shown modally
            // without animation.
            await Navigation.PushModalAsync(new NavigationPage(new Cart()),false);

            isTap = false;
        }

       


        /// <summary>
        /// The on-screen back control follows the same order as OnBackButtonPressed, but once no
        /// panel is open it leaves the page by the route it came in, set by cModal.
        /// </summary>
        private async void Back_Tapped(object sender, System.EventArgs e)
        {
            if (specification.IsVisible == true)
            {

                specification.IsVisible = false;
            }
            else
            {
                if (booking.IsVisible == true)
                {


                    booking.IsVisible = false;

                }
                else
                {
                    if (cModal)
                    {
                        if (isTap) return;
                        isTap = true;
                        await Navigation.PopModalAsync();                       

                        isTap = false;
                    }
                    else
                    {
                        if (isTap) return;
                        isTap = true;
                        await Navigation.PopAsync();                       

                        isTap = false;
                    }
                }
              
            }
            
        }

        private void Slider_UserInteracted(CardsView view, UserInteractedEventArgs args)
        {
            UserInteractedStatus userInteractedStatus = args.Status;
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;
            // Replacing MainPage discards this page and its whole navigation stack rather than
            // popping back.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }




}
