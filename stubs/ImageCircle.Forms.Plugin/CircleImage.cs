// Stand-in for the ImageCircle.Forms.Plugin package (not served here): an Image that a phone would
// draw clipped to a circle.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
