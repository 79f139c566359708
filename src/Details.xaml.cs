/*
 * Shows one pending-cart line's quantity and remarks; they can be edited and saved only while
 * App.isEdit is set. Saving writes the new values into the stored pending cart. Closing always
 * clears App.isEdit, so a caller must set it again before opening the next editable line.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using PelmeLin.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    /// <summary>
    /// A line of the pending cart; when App.isEdit, its quantity and remarks can be changed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Details : ContentPage
    {
        bool isTap = false;
        product cProduct;

        public Details(product rProduct)
        {
            InitializeComponent();
            cProduct = rProduct;
            qty.Text = rProduct.QTY;
            remarks.Text = rProduct.REMARKS;
            qty.IsEnabled = App.isEdit;
            remarks.IsEnabled = App.isEdit;
            save.IsVisible = App.isEdit;
        }

        async void OnSave(object sender, EventArgs e)
        {
            int nqty = 0;
            // Text that is not a whole number leaves nqty at 0, which the check below rejects like
            // zero or a negative value.
            int.TryParse(qty.Text, out nqty);
            if (nqty <= 0)
            {
                await DisplayAlert(App.pTitle, "Please enter Quantity.", "Ok");
                return;
            }
            db _db = new db();
            pendingcart pendingCart = JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
            // The stored cart is loaded afresh, so lines are matched by BILLDATE and PRD_CODE
            // rather than by reference, and every match gets the new values. A quantity of 3 at a
            // PRD_DP_AMT of 12.5 sets AMT to "37.5".
            foreach (product item in pendingCart.favoriles.Where(c => c.BILLDATE == cProduct.BILLDATE && c.PRD_CODE == cProduct.PRD_CODE))
            {
                item.QTY = nqty.ToString();
                item.REMARKS = remarks.Text;
                item.AMT = (nqty * item.PRD_DP_AMT).ToString("0.##");
            }
            _db.savePendingCart(JsonConvert.SerializeObject(pendingCart));
            OnClose(sender, e);
        }

        async void OnClose(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;
            App.isEdit = false;
            await Navigation.PopModalAsync();
            isTap = false;
        }
    }
}
