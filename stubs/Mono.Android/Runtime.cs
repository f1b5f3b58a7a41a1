// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool _updated;

        /// <summary>
        /// On a device this copies the resource ids of referenced Android libraries into their Resource classes
        /// once per process; this headless device has no Android libraries with resources, so it only records the call.
        /// </summary>
        public static void UpdateIdValues()
        {
            _updated = true;
        }

        public static bool Updated => _updated;
    }
}
