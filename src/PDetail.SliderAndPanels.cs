/*
 * Builds the product detail page's image slider template and handles the taps and buttons that
 * show or hide the specification and booking panels. The add-to-cart path starts in
 * AddToCart_Clicked, which checks the quantity and calls AddCart. AddCart reads the stored pending
 * cart as JSON, appends one product line and writes the whole cart back. The returned line count
 * goes into the cart label.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Linq;
using FFImageLoading.Forms;
using PelmeLin.Common;
namespace PelmeLin
{
    public partial class PDetail : ContentPage
    {

        /// <summary>
        /// Each slide is a cached image bound to PRD_IMG, kept for 500 days, with a bottom margin
        /// of 45, and opens the picture large when tapped.
        /// </summary>
        DataTemplate SliderTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = "loading.png",
                    ErrorPlaceholder = "noimg.png",
                    Margin = new Thickness(0, 0, 0, 45),
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFit,
                    CacheDuration = TimeSpan.FromDays(500)
                };
                image.SetBinding(CachedImage.SourceProperty, "PRD_IMG");
                var tap = new TapGestureRecognizer();
                tap.Tapped += Slide_Tapped;
                image.GestureRecognizers.Add(tap);
                // The image is returned inside a ViewCell, so the template yields cells rather
                // than bare views.
                return new ViewCell { View = image };
            });
        }

        void ProductName_Tapped(object sender, System.EventArgs e)
        {
            specification.IsVisible = true;
            return;
        }

        void Cancel_Clicked(object sender, System.EventArgs e)
        {
            booking.IsVisible = false;
        }

        void CloseSpecification_Clicked(object sender, EventArgs e)
        {
            specification.IsVisible = false;
        }

        void AddToCart_Clicked(object sender, EventArgs e)
        {
            int nqty = 0;
            // TryParse leaves nqty at 0 for empty or non-numeric text, so "abc" goes to the alert
            // branch, the same as zero or a negative number.
            int.TryParse(qty.Text, out nqty);
            if (nqty > 0)
            {
                // The label gets the pending cart's line count, not a quantity; the null arguments
                // are never read by AddCart.
                cart.Text = AddCart(null, null).ToString();
            }
            else
            {
                DisplayAlert("Alert", "Quantity must be greater than zero", "Ok");
            }
        }

        /// <summary>
        /// Adds the booking panel's product to the local pending cart, dated today, and returns
        /// the number of lines the pending cart then holds.
        /// </summary>
        int AddCart(object sender, EventArgs e)
        {
            db _db = new db();
            // The whole stored cart is read here and written back in full below, so each add
            // rewrites the saved JSON.
            pendingcart pendingCart = JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
            // MRP and image come from the _product entry at the selected index, and ElementAt
            // throws if that index is out of range.
            ProductDet details = _product.ElementAt(cview.SelectedIndex);
            // decimal.Parse throws on empty or non-numeric rate text, before anything is saved.
            decimal nrate = decimal.Parse(rate.Text);
            pendingCart.favoriles.Add(new product
            {
                PRD_CODE = prdcode.Text,
                PRD_NAME = prdname.Text,
                PRD_UNIT = prd_unit.Text,
                PRD_DP_AMT = nrate,
                PRDMRP = details.MRP,
                IMAGENAME = details.TIMG,
                QTY = qty.Text,
                BILLDATE = DateTime.Today.ToString("dd-MM-yyyy"),
                REMARKS = remarks.Text,
                AMT = (int.Parse(qty.Text) * nrate).ToString("0.##"),
                PRDSTATUS = "1"
            });
            _db.savePendingCart(JsonConvert.SerializeObject(pendingCart));
            fcart.IsVisible = true;
            booking.IsVisible = false;
            // The count includes lines from earlier adds; for example, a cart holding 2 lines
            // returns 3.
            return pendingCart.favoriles.Count;
        }
    }
}
