// Stand-in for Android.OS.Bundle (Mono.Android): the saved instance state handed to OnCreate.
namespace Android.OS
{
    public class Bundle
    {
    }
}
