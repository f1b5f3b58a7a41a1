// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this copies the resource ids of referenced Android libraries into their Resource classes
        /// once per process; this headless device has no Android libraries with resources, so there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
