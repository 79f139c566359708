/*
 * Shows a page that lists the resellers for this device, with a cart-count badge and a search
 * filter. Each time the page appears, it starts two web requests keyed by App.pDeviceId, one for
 * the cart count and one for the reseller list, and neither waits for the other. The reseller list
 * is kept in _party, so each change to the search text rebuilds the list's source from it. Tapping
 * the cart or a reseller opens a modal page.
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
	public partial class Account : ContentPage
	{
        /// <summary>
        /// Shared by both tap handlers, so a second tap on either one is ignored until the first
        /// modal push finishes.
        /// </summary>
        bool isTap;
        private IList<Reseller> _party;
        public Account()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {   GetCart();
            GetReseller();
            base.OnAppearing();
        }

        private async void GetCart()
        {
            try 
            {
                // The badge is hidden before the request, so it stays hidden if the request or the
                // parsing fails.
                fcart.IsVisible = false;
                string url;
                HttpClient client = new HttpClient();
                string parameters;
                parameters = "unid=" + App.pDeviceId;
                url = "http://shop.example/adhoc/ambikas/getCart.aspx?" + parameters;
                var stringdata = await client.GetStringAsync(url);
                var strItem = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(stringdata);
                // The count comes from the CNT field of the first row. For example, a response of
                // [{"CNT":"3"}] shows 3 and makes the badge visible.
                int cnt = Int16.Parse(strItem[0]["CNT"].ToString());

                cart.Text = cnt.ToString();
                if(cnt!=0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception ex) { }

        }   

        private async void GetReseller()
        {
            try
            {
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;
                string url;
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                parameters += "&par_code=";
                url = "http://shop.example/adhoc/ambikas/GetReseller.aspx?" + parameters;
                var stringdata = await client.GetStringAsync(url);
                var strItem = JsonConvert.DeserializeObject<List<Reseller>>(stringdata);
                if(strItem.Count!=0)
                {
                    nocart.IsVisible = false;
                    lstparty.IsVisible = true;
                    // This kept copy is what SearchText filters, so clearing the search brings
                    // back the full fetched list.
                    _party = new ObservableCollection<Reseller>(strItem);
                    lstparty.ItemsSource = strItem;
                   
                }
                else
                {
                    nocart.IsVisible = true;
                    lstparty.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            // Runs after both the success and the failure paths, so the spinner always stops.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;

             }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }
        public async void SearchText(string searchText = null)
        {
            try
            {
                List<Reseller> li;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // The match ignores case and checks both name and city, so typing "pun" keeps
                    // a reseller whose city is "Pune".
                    li = _party.Where(c => c.PAR_NAME.ToUpper().Contains(searchText.ToUpper()) || c.CITY.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    li = _party.ToList();
                }
                lstparty.ItemsSource = li;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            NavigationPage nl = new NavigationPage(new Cart());
            await Navigation.PushModalAsync(nl, false);
            isTap = false;

        }

        protected override bool OnBackButtonPressed()
        {
            ((Parent as NavigationPage).Parent as Dashboard).ShowHome();
            return true;

        }

        private async void lstparty_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            Reseller selectedParty = e.Item as Reseller;
            // The tapped reseller's PAR_CODE decides which account the detail page opens.
            NavigationPage nl = new NavigationPage(new AccountDetail(selectedParty.PAR_CODE));
            await Navigation.PushModalAsync(nl, false);
            isTap = false;



        }
    }
}
