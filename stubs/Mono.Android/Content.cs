// Stand-in for Android.Content.Context (Mono.Android).
namespace Android.Content
{
    public class Context
    {
    }
}
