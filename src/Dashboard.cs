/*
 * Builds the app's main tab page with five tabs, each a NavigationPage around its start page, so
 * every tab keeps its own navigation stack. On Android the tab bar sits at the bottom, and
 * NoShiftEffect is attached.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace PelmeLin
{
    public class Dashboard : Xamarin.Forms.TabbedPage
    {
        public Dashboard()
        {
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            Effects.Add(new NoShiftEffect());

            Children.Add(new NavigationPage(new Category()) { Title = "Home", IconImageSource = "home.png" });
            Children.Add(new NavigationPage(new NewArrv()) { Title = "New Arrivals", IconImageSource = "newarrival.png" });
            Children.Add(new NavigationPage(new Search()) { Title = "Search", IconImageSource = "search.png" });
            Children.Add(new NavigationPage(new Account()) { Title = "Accounts", IconImageSource = "account.png" });
            Children.Add(new NavigationPage(new More()) { Title = "More", IconImageSource = "more.png" });
        }

        public void ShowHome()
        {
            // Selects the first tab, the Home page built on Category.
            CurrentPage = Children[0];
        }
    }
}
