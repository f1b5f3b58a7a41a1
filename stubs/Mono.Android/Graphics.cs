// Stand-in for Android.Graphics.Bitmap (Mono.Android): a page's favicon, which this headless web view never has.
namespace Android.Graphics
{
    public class Bitmap
    {
    }
}
