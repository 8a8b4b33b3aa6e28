/*
 * Declares the two size options a floating action button can take.
 */
namespace WeltaRa.Zeta.Renderers.View
{
    public enum FloatingActionButtonSize
    {
        Normal,
        Mini
    }
}
