/*
 * Lists the lines of the locally stored pending cart with their total, and sends them to
 * SaveCart.aspx with one request per line. Each line the server accepts drops out of a working
 * copy. When no lines are left, the stored cart is deleted and the page closes. Otherwise the
 * remaining lines are saved back and shown again, and the user is asked to retry. The db helper is
 * where the cart is read and written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using PelmeLin.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    /// <summary>
    /// Sends the pending cart to the server line by line; the lines it takes leave the pending cart.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartOrder : ContentPage
    {
        bool isTap = false;
        db _db = new db();
        pendingcart pendingCart;

        public CartOrder()
        {
            InitializeComponent();
            // db.pendingCart returns an empty cart's JSON when none is stored, so pendingCart is
            // set even on first use.
            pendingCart = JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
            ShowLines(pendingCart.favoriles);
        }

        void ShowLines(List<product> lines)
        {
            lstOrder.ItemsSource = lines;
            // AMT is text, parsed for the sum and shown with at most one decimal: lines of 10.2
            // and 5.34 give 15.54, shown as 15.5.
            lblAmt.Text = lines.Sum(x => decimal.Parse(x.AMT)).ToString("0.#");
        }

        async void OnSend(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // The lines the server does not take stay in the pending cart.
            List<product> left = pendingCart.favoriles.ToList();
            try
            {
                // The loop walks the stored list while removals go to the copy, so the list being
                // enumerated never changes.
                foreach (product item in pendingCart.favoriles)
                {
                    var parameters = "unid=" + App.pDeviceId;
                    parameters = parameters + "&prd_name=" + HttpUtility.UrlEncode(item.PRD_NAME);
                    parameters = parameters + "&remarks=" + HttpUtility.UrlEncode(item.REMARKS);
                    parameters = parameters + "&quantity=" + item.QTY;
                    parameters = parameters + "&rate=" + item.PRD_DP_AMT.ToString();
                    parameters = parameters + "&prd_code=" + HttpUtility.UrlEncode(item.PRD_CODE);
                    parameters = parameters + "&prd_unit=" + HttpUtility.UrlEncode(item.PRD_UNIT);
                    string results = await new HttpClient().GetStringAsync("http://catalog-api.example/adhoc/ambikas//SaveCart.aspx?" + parameters);
                    var jsonResults = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(results);
                    // Result 1 means saved. Result 2 means the product is already in the server
                    // cart, and the line is kept. Any other value stops the loop, keeping that
                    // line and every line after it. If a request throws, the catch ends the loop
                    // the same way.
                    byte result = byte.Parse(jsonResults[0]["result"].ToString());
                    if (result == 1)
                    {
                        left.Remove(item);
                    }
                    else if (result == 2)
                    {
                        DependencyService.Get<IMessage>().ShortAlert(item.PRD_NAME + ": Item already exists in the cart. Kindly go to your cart and modify the quantity instead.");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Invalid User. Please check your subscription!");
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
            ((Button)sender).IsEnabled = true;
            // Three lines answered 1, 2, 1 leave one line, so the cart is saved with that line and
            // the retry alert shows.
            if (left.Count == 0)
            {
                _db.deletePendingCart();
                DependencyService.Get<IMessage>().ShortAlert("Order sent successfully!");
                // Reuses the cancel handler to pop this modal page once the stored cart is
                // deleted.
                OnCancel(sender, e);
            }
            else
            {
                pendingCart.favoriles = left;
                _db.savePendingCart(JsonConvert.SerializeObject(pendingCart));
                ShowLines(left);
                DependencyService.Get<IMessage>().ShortAlert("Order not sent completely. Please try again.");
            }
        }

        async void OnCancel(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;
            await Navigation.PopModalAsync();
            isTap = false;
        }
    }
}
