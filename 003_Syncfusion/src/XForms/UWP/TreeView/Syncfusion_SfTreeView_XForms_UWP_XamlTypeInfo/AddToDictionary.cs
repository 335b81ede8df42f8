/*
 * Delegate type that takes an instance, a key and an item.
 */
namespace Syncfusion.XForms.UWP.TreeView.Syncfusion_SfTreeView_XForms_UWP_XamlTypeInfo
{
    internal delegate void AddToDictionary(object instance, object key, object item);
}
