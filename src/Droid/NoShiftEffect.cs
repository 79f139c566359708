/*
 * Android side of NoShiftEffect. When attached, it searches the effect's container for a bottom
 * navigation view and switches it to labelled mode. The search goes depth-first over child views
 * and stops at the first match; if none is found, nothing changes.
 */
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("PelmeLin")]
[assembly: ExportEffect(typeof(PelmeLin.Droid.NoShiftEffect), "NoShiftEffect")]
namespace PelmeLin.Droid
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Shows every tab's label, so the bottom tabs no longer shift when one is selected.
            if (Container is ViewGroup container && FindBottomNavigation(container) is BottomNavigationView bottomNavigation)
            {
                bottomNavigation.LabelVisibilityMode = NavigationBarView.LabelVisibilityLabeled;
            }
        }

        /// <summary>
        /// Nothing is restored on detach; the label mode stays as set.
        /// </summary>
        protected override void OnDetached()
        {
        }

        /// <summary>
        /// Returns the first BottomNavigationView below group in child order, searching each nested
        /// ViewGroup before the next sibling, or null when there is none.
        /// </summary>
        static BottomNavigationView FindBottomNavigation(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is BottomNavigationView bottomNavigation)
                    return bottomNavigation;
                if (child is ViewGroup inner && FindBottomNavigation(inner) is BottomNavigationView found)
                    return found;
            }
            return null;
        }
    }
}
