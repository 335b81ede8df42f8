/*
 * Delegate type that takes a string and returns an object.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate object CreateFromStringMethod(string args);
}
