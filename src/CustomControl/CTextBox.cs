using Xamarin.Forms;

namespace PelmeLin.CustomControl
{
    /// <summary>
    /// An Entry with a Title, the caption a phone shows above or inside the box.
    /// </summary>
    public class CTextBox : Entry
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CTextBox), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
