/*
 * Builds and refreshes the UI items that show tree nodes for an SfTreeView. CreateNodeItem makes a
 * new TreeViewItem and links it both ways with a new TreeViewItemInfo. It inserts the item into
 * the tree view's node container and then hands off to UpdateNodeItem. UpdateNodeItem binds a node
 * to an item and either rebuilds or refreshes its view through the tree view's Adapter. It then
 * marks expand or collapse animation relative to the node in animation, and leaves the item
 * visible and not dirty. After Dispose clears the tree view reference, both methods would
 * dereference null.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Syncfusion.TreeView.Engine;
using Syncfusion.UWP.TreeView;
using Syncfusion.UWP.TreeView.Control.Helpers;
using Syncfusion.XForms.TreeView;

namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// Internal class used for creating the nodes and expanders in the TreeView.
    /// </summary>
    internal class ItemGenerator
    {
        /// <summary>
        /// Holds the current <see cref="SfTreeView"/>.
        /// </summary>
        private SfTreeView TreeView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemGenerator"/> class.
        /// </summary>
        /// <param name="treeView">An instance of current TreeView.</param>
        public ItemGenerator(SfTreeView treeView)
        {
            this.TreeView = treeView;
        }

        /// <summary>
        /// Releases the reference to the tree view.
        /// </summary>
        public void Dispose()
        {
            this.TreeView = null;
        }

        /// <summary>
        /// Creates the node item.
        /// </summary>
        /// <param name="rowindex">The row index of node.</param>
        /// <param name="treeViewNode">The tree view node.</param>
        /// <returns>Returns created <see cref="TreeViewItemInfo"/>.</returns>
        internal TreeViewItemInfo CreateNodeItem(int rowindex, TreeViewNode treeViewNode)
        {
            TreeViewItemInfo itemInfo = new TreeViewItemInfo();
            itemInfo.Element = this.OnCreateTreeViewItem(ItemType.Node);
            itemInfo.ItemType = ItemType.Node;
            itemInfo.TreeView = this.TreeView;
            // The back-reference lets the element reach its own info, so it must be set before the
            // update below uses the element.
            itemInfo.Element.TreeViewItemInfo = itemInfo;
            // Inserts the element at position 0 of the container before any view is built for it.
            this.TreeView.TreeNodeContainer.AddChild(itemInfo.Element, 0);
            this.UpdateNodeItem(itemInfo, rowindex, treeViewNode);

            return itemInfo;
        }

        /// <summary>
        /// Updates the node item.
        /// </summary>
        /// <param name="itemInfo">The item information.</param>
        /// <param name="rowindex">The row index of node.</param>
        /// <param name="treeViewnode">The node.</param>
        internal void UpdateNodeItem(TreeViewItemInfoBase itemInfo, int rowindex, TreeViewNode treeViewnode)
        {
            itemInfo.Node = treeViewnode;
            // The content view type is always 0 here, so the ViewType check below forces a rebuild
            // only when the item last held another view type.
            int contentViewType = 0;
            itemInfo.Element.DataContext = treeViewnode;
            TreeViewHelper.ValidateExpanderView(this.TreeView, itemInfo);
            Xamarin.Forms.DataTemplate oldTemplate = null;
            Xamarin.Forms.DataTemplate newTemplate = null;
            if (itemInfo.ViewHolder != null)
            {
                // The two templates are computed only when the existing view is kept and no
                // expander animation is running; otherwise both stay null when the refresh branch
                // passes them on.
                if (!itemInfo.NeedToReloadNodeView && !itemInfo.Node.ShowExpanderAnimation)
                {
                    oldTemplate = TreeViewHelper.ValidateExpanderAndContentViewToRefresh(this.TreeView, itemInfo, true);
                    newTemplate= TreeViewHelper.ValidateExpanderAndContentViewToRefresh(this.TreeView, itemInfo, false);
                }
            }

            // A full rebuild replaces the view holder, adds it as the element's first child and
            // hooks measure invalidation.
            if (itemInfo.NeedToReloadNodeView || itemInfo.ViewHolder == null || itemInfo.ViewType != contentViewType)
            {
                itemInfo.ViewHolder = this.TreeView.Adapter.CreateView(itemInfo.Element, contentViewType);
                itemInfo.Element.AddChild(itemInfo.ViewHolder, 0);
                itemInfo.TreeNodeView.WireMeasureInvalidateEvent();
                itemInfo.ViewType = contentViewType;
            }
            else if (itemInfo.NeedToReloadExpanderView || itemInfo.NeedToReloadContentView)
            {
                this.TreeView.Adapter.RefreshExpanderAndContentView(itemInfo, this.TreeView, oldTemplate, newTemplate);
            }

            // All reload flags are cleared after either path, so the next update of the same item
            // does no extra rebuild or refresh.
            itemInfo.NeedToReloadNodeView = false;
            itemInfo.NeedToReloadContentView = false;
            itemInfo.NeedToReloadExpanderView = false;
            // Binding the view to the row runs only when the element has child content.
            if (TreeViewHelper.ContainsChildren(itemInfo.Element))
            {
                this.TreeView.Adapter.UpdateView(itemInfo.ViewHolder, rowindex);
            }

            // IndexOf gives -1 when there is no animating node among the root's entries, which
            // skips animation marking entirely.
            var index = this.TreeView.View.RootNode.IndexOf(this.TreeView.LayoutManager.NodeInAnimation);
            if (index != -1)
            {
                TreeViewItemInfoBase parentElement = this.TreeView.LayoutManager.GetItemInfo(treeViewnode.ParentNode);
                if (parentElement != null)
                {
                    // For example, with the animating node at index 3, a node whose parent item
                    // has ItemIndex 3 is marked Collapse, as is one whose parent is already
                    // collapsing.
                    if (parentElement.AnimationType == AnimationType.Collapse || parentElement.ItemIndex == index)
                    {
                        itemInfo.AnimationType = AnimationType.Collapse;
                    }
                }

                // With the animating node at index 3, a node at row 5 is marked Expand unless it
                // was already set to Collapse; otherwise its earlier AnimationType is kept.
                if (rowindex > index && itemInfo.AnimationType != AnimationType.Collapse)
                {
                    itemInfo.AnimationType = AnimationType.Expand;
                }
            }

            TreeViewHelper.SetItemVisibility(itemInfo.Element, true);
            // The row index is recorded last, after the parent lookup above has read the parent
            // item's ItemIndex.
            itemInfo.ItemIndex = rowindex;
            itemInfo.IsDirty = false;
            itemInfo.IsEnsured = true;
        }

        /// <summary>
        /// Creates tree view items.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Returns created <see cref="TreeViewItem"/>.</returns>
        protected virtual TreeViewItem OnCreateTreeViewItem(ItemType type)
        {
            // Subclasses can return a derived item; the type argument is ignored here.
            return new TreeViewItem();
        }
    }
}
