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
        static readonly MethodInfo s_register = typeof(DependencyService).GetMethods()
            .Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);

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
            if (!IsInitialized)
            {
                // Renderers and [assembly: Dependency] types of assemblies loaded later count too: a test that loads the
                // Android head after Init, Xamarin.Forms.Xaml (its resources loader) that RegisterAll's own scan loads.
                AppDomain.CurrentDomain.AssemblyLoad += (sender, e) =>
                {
                    Registrar.RegisterRenderers(e.LoadedAssembly.GetCustomAttributes<ExportRendererAttribute>().ToArray());
                    foreach (var dependency in e.LoadedAssembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(DependencyAttribute)))
                        s_register.MakeGenericMethod((Type)dependency.ConstructorArguments[0].Value).Invoke(null, null);
                };
            }
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            HeadlessPlatform.Init();
            IsInitialized = true;
        }
    }
}
