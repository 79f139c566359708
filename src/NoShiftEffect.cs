/*
 * Cross-platform effect handle that Xamarin.Forms resolves to a registered platform
 * implementation.
 */
using Xamarin.Forms;

namespace PelmeLin
{
    public class NoShiftEffect : RoutingEffect
    {
        /// <summary>
        /// ID must equal platform registration's "ResolutionGroupName.ExportEffectName", else
        /// nothing applies.
        /// </summary>
        public NoShiftEffect() : base("PelmeLin.NoShiftEffect")
        {
        }
    }
}
