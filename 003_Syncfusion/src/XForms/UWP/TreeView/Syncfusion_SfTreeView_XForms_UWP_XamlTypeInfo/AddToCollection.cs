/*
 * Delegate type that takes an instance and an item, returning nothing.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate void AddToCollection(object instance, object item);
}
