/*
 * Offline page with a Retry button. If the connection is back, Retry clears App.isOffline and
 * makes either the page given to the constructor or a new MainPage the app's main page. Otherwise
 * a toast says there is no connection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetConnection : ContentPage
    {
        bool isTap = false;
        private Page cPage;

        public NetConnection()
        {
            InitializeComponent();
        }

        public NetConnection(Page page) : this()
        {
            cPage = page;
        }

        private void Retry_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            if (App.ChkConnection())
            {
                App.isOffline = false;
                if (cPage != null)
                {
                    // The stored page comes back wrapped in a new NavigationPage.
                    Application.Current.MainPage = new NavigationPage(cPage);
                }
                else
                {
                    Application.Current.MainPage = new MainPage();
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("No Net Connection.");
            }
            isTap = false;
        }
    }
}
