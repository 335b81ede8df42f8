/*
 * Delegate type that takes an instance and a value, returning nothing.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate void Setter(object instance, object value);
}
