/*
 * Delegate type that takes an instance and returns an object value.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate object Getter(object instance);
}
