// Stand-in for Android.Views (Mono.Android): View and ScrollbarStyles.
using Android.Content;

namespace Android.Views
{
    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        InsideInset = 16777216,
        OutsideOverlay = 33554432,
        OutsideInset = 50331648
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>The view that holds this one (a renderer holds its native control); null until it is added.</summary>
        public View Parent { get; set; }

        public virtual ScrollbarStyles ScrollBarStyle { get; set; }

        public bool ScrollbarFadingEnabled { get; set; } = true;
    }
}
