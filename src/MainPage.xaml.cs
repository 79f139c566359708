/*
 * Start-up page that checks the device with the server and then replaces itself as the app's main
 * page. A known device goes to the Dashboard and any other result to Register. No connection, or a
 * failed request, goes to NetConnection.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        bool isStarted = false;

        public MainPage()
        {
            InitializeComponent();
            title1.Text = App.pTitle;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing can run more than once; the flag keeps the check to one run until a
            // failure clears it.
            if (isStarted) { return; }
            isStarted = true;
            ChkUser();
        }

        private async void ChkUser()
        {
            if (!App.ChkConnection() || App.isOffline)
            {
                // With no page passed in, NetConnection's Retry starts a fresh MainPage.
                Application.Current.MainPage = new NavigationPage(new NetConnection());
                return;
            }
            try
            {
                HttpClient client = new HttpClient();
                string parameters = "unid=" + App.pDeviceId;
                string url = "http://shop.example/adhoc/store/" + "ChkUid.aspx" + "?" + parameters;
                string response = await client.GetStringAsync(url);
                var details = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                byte result = byte.Parse(details[0]["result"].ToString());
                if (result == 1)
                {
                    // The name is stored under the app name plus "_username" and saved before the
                    // Dashboard is shown.
                    Application.Current.Properties[App.pAppName + "_username"] = details[0]["name"].ToString();
                    await Application.Current.SavePropertiesAsync();
                    Application.Current.MainPage = new Dashboard();
                }
                else
                {
                    // Register receives the result code together with the parsed response rows.
                    Application.Current.MainPage = new NavigationPage(new Register(result, details));
                }
            }
            catch (Exception)
            {
                // Checked again when Retry brings this page back.
                isStarted = false;
                Application.Current.MainPage = new NavigationPage(new NetConnection(this));
            }
        }
    }
}
