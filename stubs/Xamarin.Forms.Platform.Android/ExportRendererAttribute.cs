// Stand-in for Xamarin.Forms.ExportRendererAttribute (defined by each Xamarin.Forms platform assembly, Android's here):
// [assembly: ExportRenderer(typeof(TElement), typeof(TRenderer))] registers the renderer made when a TElement is shown.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
