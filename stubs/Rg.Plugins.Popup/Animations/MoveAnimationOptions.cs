// Stand-in for the Rg.Plugins.Popup move animation options (Rg.Plugins.Popup): where a popup's animation
// starts and ends.
namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center
    }
}
