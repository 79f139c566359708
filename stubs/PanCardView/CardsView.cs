// Stand-in for the CardsView package (PanCardView; not served here): a view that shows one item of
// its ItemsSource at a time through ItemTemplate. Selecting an index (a swipe on a phone) shows
// that item and raises the events the pages handle; ItemAppearing comes once the caller has set the view up,
// for the card then shown, as on a phone.
using System.Collections;
using System.Linq;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void CardsViewItemSwipedHandler(CardsView view, ItemSwipedEventArgs args);
    public delegate void CardsViewItemAppearingHandler(CardsView view, ItemAppearingEventArgs args);
    public delegate void CardsViewUserInteractedHandler(CardsView view, UserInteractedEventArgs args);

    public class CardsView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0,
            propertyChanged: (b, o, n) => ((CardsView)b).OnSwiped());

        private View current;
        private bool appearingPosted;

        public event CardsViewItemSwipedHandler ItemSwiped;
        public event CardsViewItemAppearingHandler ItemAppearing;
        public event CardsViewUserInteractedHandler UserInteracted;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem => ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);

        public DataTemplate ItemTemplate { get; set; }

        public bool IsSwipeEnabled { get; set; } = true;

        /// <summary>
        /// Only stored in this stub, so the cards never advance on their own, unlike the package,
        /// whose view moves to the next card by itself when a slideshow duration is set.
        /// </summary>
        public int SlideShowDuration { get; set; }

        private void OnSwiped()
        {
            if (ShowCurrent())
            {
                ItemSwiped?.Invoke(this, new ItemSwipedEventArgs(SelectedItem, SelectedIndex));
                UserInteracted?.Invoke(this, new UserInteractedEventArgs(UserInteractedStatus.Ended));
            }
        }

        private bool ShowCurrent()
        {
            if (current != null)
                Children.Remove(current);
            current = null;
            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
                return false;
            var content = ItemTemplate.CreateContent();
            current = content is ViewCell cell ? cell.View : (View)content;
            current.BindingContext = item;
            Children.Insert(0, current);
            if (!appearingPosted)
            {
                appearingPosted = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    appearingPosted = false;
                    if (current != null)
                        ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(SelectedItem, SelectedIndex));
                });
            }
            return true;
        }
    }

    public class CarouselView : CardsView
    {
    }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// Draws nothing in this stub and leaves both styles unused, while the package's control shows
    /// one indicator per card, styled by whether it is the selected one.
    /// </summary>
    public class IndicatorsControl : StackLayout
    {
        public Style SelectedIndicatorStyle { get; set; }

        public Style UnselectedIndicatorStyle { get; set; }
    }
}

namespace PanCardView.EventArgs
{
    public enum UserInteractedStatus
    {
        Started,
        Ended
    }

    public class ItemSwipedEventArgs : System.EventArgs
    {
        public ItemSwipedEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }

        public object Item { get; }
        public int Index { get; }
    }

    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }

        public object Item { get; }
        public int Index { get; }
    }

    public class UserInteractedEventArgs : System.EventArgs
    {
        public UserInteractedEventArgs(UserInteractedStatus status)
        {
            Status = status;
        }

        public UserInteractedStatus Status { get; }
    }
}
