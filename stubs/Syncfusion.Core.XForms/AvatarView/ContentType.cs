// Stand-in for Syncfusion.XForms.AvatarView.ContentType (Syncfusion.Core.XForms): what an avatar view shows.
namespace Syncfusion.XForms.AvatarView
{
    public enum ContentType
    {
        Custom,
        Image
    }
}
