/*
 * Abstract base for tree view layouts that keeps the owning tree view and a pending scroll request
 * shared with subclasses. It hands item creation and updates to the tree view's item generator and
 * reads visible line info from the node container's scroll rows. Subclasses handle collection
 * changes, sizing, arranging, resetting and selection borders. QueryNodeSize lets size event
 * handlers override a node's height, and ValidateAndScroll checks a pending scroll against the
 * visible rows, then either scrolls again or clears it.
 */
using System;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.XForms.TreeView;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// LayoutBase class that has the common property and methods of the treeview layout classes.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]

    abstract class LayoutBase
    {
        internal SfTreeView TreeView { get; set; }

        /// <summary>
        /// A value of -1 means no scroll is pending, so ValidateAndScroll returns at once; it is
        /// set back to -1 once the target row lies fully inside the visible body rows.
        /// </summary>
        internal int ScrollIndex = -1;

        internal ScrollToPosition ScrollToPosition;

        internal TreeViewNode NodeInAnimation { get; set; }

        internal VisibleLineInfo GetVisibleLineInfo(int index)
        {
            return this.TreeView.TreeNodeContainer.ScrollRows.GetVisibleLineAtLineIndex(index);
        }

        internal VisibleLinesCollection GetVisibleLines()
        {
            return this.TreeView.TreeNodeContainer.ScrollRows.GetVisibleLines(false);
        }

        internal void UpdateTreeViewItem(TreeViewItemInfoBase iteminfo, int itemIndex, ItemType itemType, TreeViewNode itemData)
        {
            this.TreeView.ItemGenerator.UpdateNodeItem(iteminfo, itemIndex, itemData);
        }

        internal abstract void ProcessCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, int index, int count);

        internal abstract void UpdateTreeViewItemSize(TreeViewItemInfoBase itemInfo);

        internal abstract void EnsureItems(VisibleLinesCollection visibleLines);

        internal abstract void ArrangeItems(Windows.Foundation.Size size);

        internal abstract void AddChildren();

        internal abstract void UpdateRowCount();

        internal abstract void RefreshTreeViewItems(int itemIndex = -1);

        internal abstract TreeViewItemInfoBase GetItemInfo(Object itemData);

        internal abstract int GetItemIndex(int rowIndex, out int childcount);

        internal TreeViewItemInfo CreateTreeViewItem(int itemIndex, ItemType itemType, TreeViewNode itemData)
        {
            return this.TreeView.ItemGenerator.CreateNodeItem(itemIndex, itemData);
        }

        /// <summary>
        /// Returns false and leaves itemHeight alone when the tree view reports that sizes can't be
        /// queried. Otherwise it raises the event and returns true, even when no handler marks it
        /// handled.
        /// </summary>
        internal bool QueryNodeSize(int itemIndex, ref double itemHeight, TreeViewItemInfo itemInfo)
        {
            if (!this.TreeView.CanQueryNodeSize())
                return false;
            QueryNodeSizeEventArgs args = new QueryNodeSizeEventArgs() { Node = itemInfo.Node, Height = itemHeight, TreeNodeInfo = itemInfo };
            this.TreeView.RaiseQueryNodeSize(args);

            // Only a handled event changes the height: passing 40 and a handler that sets Height
            // to 60 with Handled true gives 60, while an unhandled event keeps 40.
            if (args.Handled)
            {
                itemHeight = args.Height;
            }
            return true;
        }

        internal abstract void RefreshTreeViewItem(object itemData, TreeViewItemInfoBase itemInfo = null);

        internal abstract void ResetTreeViewItems();

        internal abstract void ResetTreeViewItems(ItemType type, bool needToReload = false);

        internal abstract void ResetExpanderViewItems();

        internal abstract void ResetContentViewItems();

        internal abstract void UnLoadTreeViewItems();

        internal abstract void UpdateSelectedItems();

        internal virtual void Dispose()
        {
            // With the tree view reference cleared, ValidateAndScroll returns at once on any later
            // call.
            this.TreeView = null;
        }

        internal abstract void UpdateFocusBorderItems();

        internal abstract void RefreshBorderSelectionItems(bool needtorefresh = false);

        internal void ValidateAndScroll()
        {
            if (this.TreeView == null || ScrollIndex == -1)
                return;

            VisibleLineInfo rowInfo = null;

            // The last body visible line is used to spot a target row that is partly clipped at
            // the bottom edge.
            rowInfo = this.TreeView.TreeNodeContainer.ScrollRows.LastBodyVisibleLine;
            TreeNodeContainer tnc = this.TreeView.TreeNodeContainer;
            var visibleLines = tnc.ScrollRows.GetVisibleLines(false);
            // With no visible lines, the request stays pending for a later call.
            if (visibleLines.Count > 0)
            {
                var firstBodyVisibleRowIndex = visibleLines[visibleLines.FirstBodyVisibleIndex].LineIndex;
                var lastBodyVisibleRowIndex = visibleLines[visibleLines.LastBodyVisibleIndex].LineIndex;
                // Scrolls again if the target is above the first visible body row, or below the
                // last one unless that last row is already the final row, or is itself the last
                // visible row but clipped. For visible rows 5 to 12 of 30, a target of 15 scrolls
                // and a target of 8 clears the request.
                if (ScrollIndex < firstBodyVisibleRowIndex || (ScrollIndex > lastBodyVisibleRowIndex && lastBodyVisibleRowIndex != tnc.RowCount - 1) ||
                    (rowInfo != null && rowInfo.LineIndex == ScrollIndex && (int)rowInfo.ClippedCornerExtent > 0))
                    this.TreeView.BringIntoView(ScrollIndex, ScrollToPosition, true);
                else
                    ScrollIndex = -1;
            }
        }
    }
}
