namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// Specifies the item info of treeview item.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]

    public class TreeViewItemInfo : TreeViewItemInfoBase
    {
        public TreeViewItemInfo()
        {
            // A new item info starts out marked to load its node view.
            NeedToReloadNodeView = true;
        }
    }
}
