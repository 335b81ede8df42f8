/*
 * Delegate type that takes one instance and returns an object.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate object BoxInstanceMethod(object instance);
}
