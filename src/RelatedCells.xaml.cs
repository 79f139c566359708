using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    /// <summary>
    /// Group header of Product's related list: the group's Heading in a titleColor frame.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelatedGroupHeaderCell : ViewCell
    {
        public RelatedGroupHeaderCell()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Item of Product's related list; unseen new arrivals show their BACKCOLOR.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelatedItemCell : ViewCell
    {
        public RelatedItemCell()
        {
            InitializeComponent();
        }
    }
}
