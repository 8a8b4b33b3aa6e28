// Stand-in for Syncfusion's SfBusyIndicator: a busy view the host shows while it is visible.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes { Ball, Battery, Gear, Print, SingleCircle }

    public class SfBusyIndicator : View
    {
        public AnimationTypes AnimationType { get; set; }
        public Color TextColor { get; set; }
    }
}
