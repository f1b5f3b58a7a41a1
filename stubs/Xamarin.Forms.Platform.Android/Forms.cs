// Stand-in for Xamarin.Forms.Forms (Xamarin.Forms' Android platform): Init installs the headless platform services.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainLoop.AttachCurrentThread();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (!IsInitialized)
            {
                // Renderers of assemblies loaded later (e.g. a test that loads the Android head after Init) count too.
                AppDomain.CurrentDomain.AssemblyLoad += (sender, e) =>
                    Registrar.RegisterRenderers(e.LoadedAssembly.GetCustomAttributes<ExportRendererAttribute>().ToArray());
            }
            HeadlessPlatform.Init();
            IsInitialized = true;
        }
    }
}
