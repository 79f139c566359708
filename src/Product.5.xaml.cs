using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    public partial class Product : ContentPage
    {
    }
}
