/*
 * Builds a "More" screen: each time it appears it refreshes the cart badge and user picture from
 * the store server and fills a fixed menu list. Taps on the menu, cart button and manage button
 * open modal pages, share a server-supplied message, or reveal the feedback panel, and the shared
 * isTap flag makes a second tap return at once while a navigation is being awaited. Back presses
 * close the feedback panel first, then hand control to the enclosing Dashboard. Sign-out asks for
 * confirmation, calls the logout endpoint and replaces the application's main page. Every server
 * call sends the device id as unid and reads the first object of the returned JSON array.
 */
using PelmeLin.CustomControl;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class More : ContentPage
    {
        /// <summary>
        /// Set while a tap handler awaits; any handler that sees it set returns immediately, so a
        /// quick double tap does not push the same page twice.
        /// </summary>
        bool isTap = false;

        public More()
        {
            InitializeComponent();
            // Any platform other than Android shows the iOS version string.
            version.Text = "Version : " + ((Device.RuntimePlatform == Device.Android) ? App.pAndroid_Version : App.piOS_Version);
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, so the badge and picture are refreshed after returning
            // from modal pages such as Cart or ChangeProfile; the two async calls are started
            // without waiting and run alongside GetMenu.
            GetUserImage();
            GetCart();
            GetMenu();
            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                // The badge is hidden before the request, so a failed request or an empty array
                // leaves it hidden.
                fcart.IsVisible = false;

                HttpClient client = new HttpClient();
                string cmd = "unid=" + App.pDeviceId;

                var jsonString = await client.GetStringAsync("http://shop.example/adhoc/store/getCart.aspx?" + cmd);
                List<Dictionary<string, object>> dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonString);

                // CNT is parsed as a short, so a value outside -32768..32767 throws and the badge
                // stays hidden.
                int cnt = short.Parse(dict[0]["CNT"].ToString());
                cart.Text = cnt.ToString();

                // For example, CNT "3" shows "3" on a visible badge, while "0" keeps it hidden.
                if (cnt != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception ex)
            { }
        }

        async void GetUserImage()
        {
            try
            {
                // The loading image stays in place if the request or parsing fails.
                userimg.Source = ImageSource.FromFile("loading.png");

                HttpClient client = new HttpClient();
                string cmd = "unid=" + App.pDeviceId;

                var jsonString = await client.GetStringAsync("http://shop.example/adhoc/store//ChkUid.aspx?" + cmd);
                List<Dictionary<string, object>> dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonString);

                // An empty imgidpath falls back to the bundled placeholder image.
                if (string.IsNullOrEmpty(dict[0]["imgidpath"].ToString()))
                {
                    userimg.Source = ImageSource.FromFile("noimg.png");
                }
                else
                {
                    // Caching is off so that a picture changed on the server is fetched again
                    // instead of being served from cache.
                    userimg.Source = new UriImageSource()
                    {
                        Uri = new Uri(dict[0]["imgidpath"].ToString()),
                        CachingEnabled = false
                    };
                }
            }
            catch (Exception ex)
            { }
        }

        private void GetMenu()
        {
            // CCODE drives the switch in LstMenu_ItemTapped, so each code here must match a case
            // there; list order is display order, which is why code 8 appears third.
            List<Tables> list = new List<Tables>();
            list.Add(new Tables() { CCODE = 1, NAME = "About Us", PRD_IMAGE = "aboutus.png", });
            list.Add(new Tables() { CCODE = 2, NAME = "My Cart", PRD_IMAGE = "cart.png", });
            list.Add(new Tables() { CCODE = 8, NAME = "My Orders", PRD_IMAGE = "orders.png", });
            list.Add(new Tables() { CCODE = 3, NAME = "Custom Order", PRD_IMAGE = "edit.png", });
            list.Add(new Tables() { CCODE = 4, NAME = "Contact", PRD_IMAGE = "contact.png", });
            list.Add(new Tables() { CCODE = 5, NAME = "Share this App", PRD_IMAGE = "share.png", });
            list.Add(new Tables() { CCODE = 6, NAME = "Suggestion", PRD_IMAGE = "feedback.png", });
            list.Add(new Tables() { CCODE = 7, NAME = "Terms & Condition", PRD_IMAGE = "edit.png", });
            lstMenu.ItemsSource = list;
        }

        async void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
                return;
            isTap = true;

            // The cast relies on the items being the Tables built in GetMenu.
            switch ((e.Item as Tables).CCODE)
            {
                case 1:
                    await Navigation.PushModalAsync(new NavigationPage(new About_TC("A")) { }, false);
                    break;

                case 2:
                    await Navigation.PushModalAsync(new NavigationPage(new Cart()) { }, false);
                    break;

                case 3:
                    await Navigation.PushModalAsync(new NavigationPage(new CustomOrder()) { }, false);
                    break;

                case 8:
                    await Navigation.PushModalAsync(new NavigationPage(new Booking()) { }, false);
                    break;

                case 4:
                    await Navigation.PushModalAsync(new NavigationPage(new ContactUS()) { }, false);
                    break;

                case 5:
                    try
                    {
                        HttpClient client = new HttpClient();
                        string cmd = "unid=" + App.pDeviceId;
                        // The platform parameter is sent with no value.
                        cmd = cmd + "&platform=";

                        var jsonString = await client.GetStringAsync("http://shop.example/adhoc/store/ShareMsg.aspx?" + cmd);
                        List<Dictionary<string, object>> dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonString);

                        string sharetext = dict[0]["SHAREMSG"].ToString();

                        // The server text holds a literal backslash followed by n; for example
                        // "Hi\nthere" becomes two lines.
                        sharetext = sharetext.Replace("\\n", Environment.NewLine);

                        await Share.RequestAsync(new ShareTextRequest
                        {
                            Uri = sharetext,
                            Title = "Share " + App.pAppName,
                            Subject = "Share " + App.pAppName,
                            Text = sharetext
                        });

                        // This alert appears once the share sheet request has completed without
                        // throwing.
                        DependencyService.Get<IMessage>().ShortAlert("Shared Successfully");
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Please try again later");
                    }
                    break;

                case 6:
                    // Only reveals the overlay; SendFeedback or Close_Clicked hides it again, and
                    // the back button also closes it first.
                    sendfdbk.IsVisible = true;
                    break;

                case 7:
                    await Navigation.PushModalAsync(new NavigationPage(new About_TC("T")) { }, false);
                    break;
            }
            isTap = false;
        }

        async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()) { }, false);
            isTap = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Back always returns true, so the system never pops this page; it first closes an
            // open feedback panel.
            if (sendfdbk.IsVisible)
            {
                sendfdbk.IsVisible = false;
                return true;
            }
            if (isTap)
                return true;
            // Requires this page to sit in a NavigationPage whose parent is a Dashboard, which
            // then switches to its home view.
            isTap = true;
            ((Parent as NavigationPage).Parent as Dashboard).ShowHome();
            isTap = false;
            return true;
        }

        async void SendFeedback(object sender, EventArgs e)
        {
            // Empty remarks keep the panel open and send nothing.
            if (string.IsNullOrEmpty(txtRemarks.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("Please enter some title / Description");
                return;
            }
            try
            {
                HttpClient client = new HttpClient();
                string cmd = "unid=" + App.pDeviceId;
                // Escaping keeps characters such as & or spaces in the text from breaking the
                // query string, e.g. "a & b" becomes "a%20%26%20b".
                cmd = cmd + "&remarks=" + Uri.EscapeDataString(txtRemarks.Text);

                var jsonString = await client.GetStringAsync("http://shop.example/adhoc/store/SaveFeedback.aspx?" + cmd);
                List<Dictionary<string, object>> dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonString);

                // Result 1 means saved, 2 means a server-side failure, and any other value in the
                // byte range means the device is not subscribed; a non-numeric or out-of-range
                // result is handled by the catch below.
                switch (Byte.Parse(dict[0]["result"].ToString()))
                {
                    case 1:
                        DependencyService.Get<IMessage>().ShortAlert("Thanks for your valuable Suggestion.");
                        break;

                    case 2:
                        DependencyService.Get<IMessage>().ShortAlert("Sorry but due to some technical reasons we have not received your feedback. Please try again in some time.");
                        break;

                    default:
                        DependencyService.Get<IMessage>().ShortAlert("You are not subscribed with us.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Returning here keeps the panel and its text open so the user can retry.
                DependencyService.Get<IMessage>().ShortAlert("Sorry but due to some technical reasons we have not received your feedback. Please try again in some time.");
                return;
            }
            // Reached after any of the three server answers, so the panel closes even when the
            // server reports a failure or no subscription.
            sendfdbk.IsVisible = false;
        }
        async void OnSignout(object sender, EventArgs e)
        {
            // DisplayAlert returns true for its accept button, which is labelled "Cancel" here, so
            // logout runs only when "Ok" is chosen.
            if (!await DisplayAlert(App.pTitle, "Are you sure want to Signout?", "Cancel", "Ok"))
            {
                OnLogout();
            }
        }
        async void OnLogout()
        {
            try
            {
                HttpClient client = new HttpClient();

                var jsonString = await client.GetStringAsync("http://shop.example/adhoc/store/Logout.aspx?unid=" + App.pDeviceId);
                List<Dictionary<string, object>> dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonString);

                DependencyService.Get<IMessage>().ShortAlert(dict[0]["message"].ToString());
                // Replacing MainPage discards the whole current page stack; on failure the user
                // stays signed in on this screen.
                Application.Current.MainPage = new MainPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().ShortAlert("Please try again later");
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            sendfdbk.IsVisible = false;
        }
        async void OnManage(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            // Guarded by the same isTap flag as the other navigation handlers.
            await Navigation.PushModalAsync(new NavigationPage(new ChangeProfile()) { }, false);
            isTap = false;
        }
    }
}
