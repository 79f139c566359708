using PelmeLin.AddProduct;
using PelmeLin.Models;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Product : ContentPage
    {
        /// <summary>
        /// One client per page instance, created along with the page.
        /// </summary>
        HttpClient _client = new HttpClient();
        public Product()
        {
            // Builds the XAML tree; CategoryListView stays null until this runs.
            InitializeComponent();
        }
    }
}
