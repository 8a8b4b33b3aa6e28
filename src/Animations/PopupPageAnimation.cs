/*
 * Configures the popup library's scale animation so pages grow in from 1.2 scale over 400 and
 * shrink out to 0.8 over 300, both centered, with sine easing and the background animated too.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Animations
{
    public class PopupPageAnimation : ScaleAnimation
    {
        public PopupPageAnimation()
        {
            PositionIn = MoveAnimationOptions.Center;
            PositionOut = MoveAnimationOptions.Center;
            ScaleIn = 1.2;
            ScaleOut = 0.8;
            DurationIn = 400;
            DurationOut = 300;
            EasingIn = Easing.SinOut;
            EasingOut = Easing.SinIn;
            HasBackgroundAnimation = true;
        }
    }
}
