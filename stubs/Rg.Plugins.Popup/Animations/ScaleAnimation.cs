// Stand-in for Rg.Plugins.Popup.Animations.ScaleAnimation (Rg.Plugins.Popup): the settings of a popup's
// scale animation, as the popups set them; the headless stand-in shows popups without animating.
namespace Rg.Plugins.Popup.Animations
{
    using Xamarin.Forms;

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
