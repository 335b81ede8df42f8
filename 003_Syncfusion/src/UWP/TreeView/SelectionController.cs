/*
 * Turns taps, double taps, holds and key presses on tree view rows into changes of the tree view's
 * SelectedItems collection, its SelectedItem and CurrentItem properties, and into expanding or
 * collapsing nodes. Touch input goes from HandleTouchInteraction to ProcessSelection, which picks
 * the single, multiple or extended routine by SelectionMode. Keys go from
 * HandleKeyBoardInteraction to a single-key or modifier-key handler. Selection changes funnel into
 * ProcessItemSelection, which raises the cancellable changing event, edits the collection,
 * realigns SelectedItem and CurrentItem, forces layout and raises the changed event. The
 * IsInSelection flag is set around the controller's own edits so the property-changed and
 * collection-changed handlers below skip their own reprocessing, and items are always resolved to
 * the form SelectedItems holds: the node's Content when ItemsSource is set, else the node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.TreeView.Engine;
using Syncfusion.UWP.TreeView.Control.Helpers;
using Syncfusion.XForms.TreeView;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;

namespace Syncfusion.UWP.TreeView
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms.Internals;

    [Preserve(AllMembers = true)]
    public partial class SelectionController : IDisposable
    {
        #region Fields

        /// <summary>
        /// Indicates whether selection is in progress.
        /// </summary>
        internal bool IsInSelection;

        /// <summary>
        /// <see cref="SelectionController"/> Hold the TreeView object.
        /// </summary>
        protected internal SfTreeView TreeView;

        /// <summary>
        /// To delay event raising process in case of animiplation
        /// </summary>
        private DispatcherTimer timer;

        private EventHandler<object> TickEventhandler;

        /// <summary>
        /// To represent whether selection is supended or not.
        /// </summary>
        private bool SuspendSelection;

        /// <summary>
        /// To track current shift key pressed or not.
        /// </summary>
        private bool HandleShiftKeyPressed;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionController"/> class.
        /// </summary>
        /// <param name="treeView">treeView object holds references of <see cref="SelectionController"/> class.</param>
        public SelectionController(SfTreeView treeView)
        {
            // Every method reads the selection mode, the collections, the view and the layout
            // manager through this reference, so it has to be set before any call.
            this.TreeView = treeView;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Dispose method called the Dispose method to clear the resources held by the class
        /// </summary>
        public void Dispose()
        {
            // Runs the bool overload with true, then GC.SuppressFinalize keeps the garbage
            // collector from running a finalizer for this instance afterwards.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// To handle touch interaction for all SfTreeView items.
        /// </summary>
        /// <param name="gesture">The gesture need to be performed.</param>
        /// <param name="itemInfo">The TreeViewItem info.</param>
        /// <param name="position">The position need to be tapped, double tapped , holded.</param>
        /// <param name="isExpanderView">To check the gesture performed in the expander</param>
        internal void HandleTouchInteraction(TouchGesture gesture, TreeViewItemInfoBase itemInfo, Point position, bool isExpanderView)
        {
            // Each gesture first raises its matching tree view event; a false result cancels
            // everything after it. Selection then follows only when the row is an Item and the
            // gesture equals the configured SelectionGesture, so one gesture type selects while
            // the others only raise events.
            switch (gesture)
            {
                case TouchGesture.Tap:
                    // ProcessExpanderInteraction returns false on every path, so a tap on the
                    // expander of a node with children toggles the node and then returns here,
                    // without raising ItemTapped and without selecting the row.
                    if (isExpanderView && itemInfo.Node.HasChildNodes && !this.ProcessExpanderInteraction(itemInfo.Node))
                    {
                        return;
                    }

                    // A tap on the row body also toggles a parent node when ExpandActionTarget is
                    // Node, but only with no Shift, Control or Alt held, so modifier clicks stay
                    // pure selection gestures. False is passed so selected descendants are not
                    // pruned on collapse, and the result is ignored so the tap event and selection
                    // still follow.
                    if (!isExpanderView && itemInfo.Node.HasChildNodes && this.TreeView.ExpandActionTarget == ExpandActionTarget.Node && !CheckShiftKeyPressed() && !CheckControlKeyPressed() && !CheckAltKeyPressed())
                    {
                        this.ProcessExpanderInteraction(itemInfo.Node, false);
                    }

                    if (!this.TreeView.RaiseItemTapped(itemInfo.Node, position))
                    {
                        return;
                    }

                    // Only rows whose ItemType is Item take part in selection; other row types
                    // still raise the tapped event.
                    if (itemInfo.ItemType == ItemType.Item && this.TreeView.SelectionGesture == TouchGesture.Tap)
                    {
                        this.ProcessSelection(itemInfo);
                    }

                    break;
                case TouchGesture.DoubleTap:
                    if (!this.TreeView.RaiseItemDoubleTapped(itemInfo.Node, position))
                    {
                        return;
                    }

                    // Same rule as the tap case: the event can veto, and only the configured
                    // selection gesture selects.
                    if (itemInfo.ItemType == ItemType.Item && this.TreeView.SelectionGesture == TouchGesture.DoubleTap)
                    {
                        this.ProcessSelection(itemInfo);
                    }

                    break;
                case TouchGesture.Hold:
                    if (!this.TreeView.RaiseItemHolding(itemInfo.Node, position))
                    {
                        return;
                    }

                    // Same rule as the tap case for a hold gesture.
                    if (itemInfo.ItemType == ItemType.Item && this.TreeView.SelectionGesture == TouchGesture.Hold)
                    {
                        this.ProcessSelection(itemInfo);
                    }

                    break;
            }
        }

        /// <summary>
        /// To process TreeViewItem node expanded and collapsed interaction
        /// </summary>
        /// <param name="treeViewNode">The TreeViewNode information holds the TreeViewItem properties</param>
        /// <param name="processselection">Inddicates whether selection item has to be removed or not</param>
        /// <returns>Returns false.</returns>
        internal bool ProcessExpanderInteraction(TreeViewNode treeViewNode, bool processselection = true)
        {
            // Collapse path: raise the cancellable collapsing event, optionally drop selected
            // descendants from the selection, collapse, then raise the collapsed event.
            if (treeViewNode.IsExpanded)
            {
                // A handler returning false from the collapsing event leaves the node expanded and
                // the selection untouched.
                if (!this.TreeView.RaiseNodeCollapsingEvent(treeViewNode))
                {
                    return false;
                }

                if (processselection)
                {
                    // Selected descendants that are about to be hidden leave the selection. If the
                    // collapsing node itself is already selected, only the removal happens;
                    // otherwise the node is selected in their place so a visible row keeps the
                    // selection. Example: parent P with selected child C: removeitems is [C], P is
                    // not selected, so one change adds P and removes C, with a single changing and
                    // changed event pair.
                    var removeitems = this.RemoveSelectedTreeNodeItems(treeViewNode);
                    if (removeitems.Count > 0)
                    {
                        object uwpcontent = this.ResolveTreeNodeContent(treeViewNode);
                        if (this.TreeView.SelectedItems.Contains(uwpcontent))
                        {
                            // Passing false for needtoforcelayout skips the forced layout here,
                            // since CollapseNode right after changes the rows anyway.
                            this.ProcessItemSelection(null, removeitems, false, false);
                        }
                        else
                        {
                            this.ProcessItemSelection(uwpcontent, removeitems, false, false);
                        }
                    } 
                }

                this.TreeView.CollapseNode(treeViewNode);

                if (this.TreeView.IsAnimationEnabled)
                {
                    // With animation on, the collapsed event is raised after a 500 millisecond
                    // delay so it follows the animation; otherwise it is raised right away.
                    this.RaiseNodeCollapsedEventWithDelay(new TimeSpan(0, 0, 0, 0, 500), treeViewNode);
                }
                else
                {
                    this.TreeView.RaiseNodeCollapsedEvent(treeViewNode);
                }
            }
            else
            {
                // A handler returning false from the expanding event leaves the node collapsed.
                if (!this.TreeView.RaiseNodeExpandingEvent(treeViewNode))
                {
                    return false;
                }

                // When a load-on-demand command exists and can run for this node, the command is
                // raised instead; in that branch ExpandNode and the expanded event are skipped
                // here.
                if (this.TreeView.FormsTreeView.LoadOnDemandCommand != null && this.TreeView.FormsTreeView.LoadOnDemandCommand.CanExecute(treeViewNode))
                {
                    this.TreeView.FormsTreeView.RaiseLoadOnDemandCommand(treeViewNode);
                }
                else
                {
                    this.TreeView.ExpandNode(treeViewNode);

                    if (this.TreeView.IsAnimationEnabled)
                    {
                        // Expanding waits 650 milliseconds before the expanded event when
                        // animation is on, a longer delay than the 500 used for collapsing.
                        this.RaiseNodeExpandedEventWithDelay(new TimeSpan(0, 0, 0, 0, 650), treeViewNode);
                    }
                    else
                    {
                        this.TreeView.RaiseNodeExpandedEvent(treeViewNode);
                    }
                }
            }

            // Every path returns false, so the tap handler that tests this result always stops
            // after an expander tap.
            return false;
        }

        /// <summary>
        /// To process TreeViewItem selection interaction
        /// </summary>
        /// <param name="itemInfo">The TreeViewItemInfoBase information holds the values.</param>
        /// <param name="itemdata">The itemdata information holds the selected item.</param>
        internal void ProcessSelection(TreeViewItemInfoBase itemInfo, object itemdata = null)
        {
            // With SelectionMode None no gesture selects anything; the switch default covers
            // Single and SingleDeselect.
            if (this.TreeView.SelectionMode == SelectionMode.None)
            {
                return;
            }

            switch (this.TreeView.SelectionMode)
            {
                case SelectionMode.Multiple:
                    this.ProcessMultipleSelection(itemInfo, itemdata);
                    break;
                case SelectionMode.Extended:
                    // Extended mode reads the live Shift state at the moment of the gesture to
                    // decide between a range and a plain click.
                    this.ProcessExtendedSelection(itemInfo, CheckShiftKeyPressed(), itemdata);
                    break;
                default:
                    this.ProcessSingleSelection(itemInfo, itemdata);
                    break;
            }
        }

        /// <summary>
        /// To process TreeViewItem Single selection interaction
        /// </summary>
        /// <param name="itemInfo">The TreeViewItemInfoBase information holds the values.</param>
        /// <param name="itemdata">The information holds the selected item.</param>
        internal void ProcessSingleSelection(TreeViewItemInfoBase itemInfo, object itemdata = null)
        {
            // An explicit itemdata wins over itemInfo; either a node or a data object is then
            // mapped to the form stored in SelectedItems, so the Contains checks below compare
            // like with like.
            itemdata = itemdata == null ? itemInfo.Node : itemdata;
            itemdata = this.ResolveTreeNodeContent(itemdata);

            // The branches go by how many items are selected now; with none selected the item is
            // simply added.
            if (this.TreeView.SelectedItems.Count == 0)
            {
                this.ProcessItemSelection(itemdata, null, true, false);
            }
            else if (this.TreeView.SelectedItems.Count == 1)
            {
                // Reselecting the only selected item does nothing in Single and Extended. In the
                // other modes that reach here, SingleDeselect and Multiple, it deselects the item,
                // leaving the selection empty.
                if (this.TreeView.SelectedItems.Contains(itemdata))
                {
                    if (this.TreeView.SelectionMode == SelectionMode.Single || this.TreeView.SelectionMode == SelectionMode.Extended)
                    {
                        return;
                    }

                    this.ProcessItemSelection(null, itemdata, true, false);
                }
                else
                {
                    // A different item replaces the only selected one in a single change: the new
                    // item added and the last (here the only) entry removed.
                    this.ProcessItemSelection(itemdata, this.TreeView.SelectedItems[this.TreeView.SelectedItems.Count - 1], true, false);
                }
            }
            else if (this.TreeView.SelectedItems.Count > 1)
            {
                // In Extended mode a plain click with several items selected keeps only the
                // clicked item. Example: selected [A, B, C], click B: removed [A, C], added [B]; B
                // is not added twice because ProcessItemSelection skips items already present.
                // Items are compared by reference.
                if (this.TreeView.SelectionMode == SelectionMode.Extended)
                {
                    var removeditem = new List<object>();
                    for (int i = 0; i < this.TreeView.SelectedItems.Count; i++)
                    {
                        object selecteditem = this.TreeView.SelectedItems[i];
                        if (selecteditem != itemdata)
                        {
                            removeditem.Add(selecteditem);
                        }
                    }

                    this.ProcessItemSelection(itemdata, removeditem, true, false);
                }
                else if (this.TreeView.SelectionMode == SelectionMode.Multiple)
                {
                    // In Multiple mode this path acts as a toggle of the item.
                    this.ProcessMultipleSelection(null, itemdata);
                }     
            }
        }

        /// <summary>
        /// To process TreeViewItem multiple selection interaction.
        /// </summary>
        /// <param name="itemInfo">The TreeViewItemInfoBase information holds the values.</param>
        /// <param name="itemdata">The itemdata information holds the selected item.</param>
        internal void ProcessMultipleSelection(TreeViewItemInfoBase itemInfo, object itemdata = null)
        {
            // Toggle: a selected item is removed, with needtoresetcurrentitem true so
            // ProcessItemSelection sets CurrentItem to the item just removed instead of moving it
            // to the last remaining selection; an unselected item is added.
            itemdata = itemdata == null ? itemInfo.Node : itemdata;
            itemdata = this.ResolveTreeNodeContent(itemdata);

            if (this.TreeView.SelectedItems.Contains(itemdata))
            {
                this.ProcessItemSelection(null, itemdata, true, true);
            }
            else
            {
                this.ProcessItemSelection(itemdata, null, true, false);
            }
        }

        /// <summary>
        /// To process TreeViewItem selection interaction.
        /// </summary>
        /// <param name="itemInfo">The TreeViewItemInfoBase information hold the values.</param>
        /// <param name="isShiftKeyPressed">Indicates whether shift key pressed or not.</param>
        /// <param name="itemdata">The itemdata information holds the selected item.</param>
        internal void ProcessExtendedSelection(TreeViewItemInfoBase itemInfo, bool isShiftKeyPressed, object itemdata = null)
        {
            // The target comes from itemInfo's node when given, else from itemdata, which the
            // keyboard paths pass with a null itemInfo.
            object targetItem = itemInfo == null ? itemdata : itemInfo.Node;
            targetItem = this.ResolveTreeNodeContent(targetItem);
            // A Shift range needs both an anchor, CurrentItem, and a SelectedItem; without them
            // the call falls through to the plain click logic below.
            if (isShiftKeyPressed && this.TreeView.CurrentItem != null && this.TreeView.SelectedItem != null)
            {
                List<object> newitemdata = new List<object>();
                var removeditemdata = new List<object>();
                // Starts by assuming every selected item will be removed; items found inside the
                // range are taken back out of this list while the range is walked.
                for (int i = 0; i < this.TreeView.SelectedItems.Count; i++)
                {
                    removeditemdata.Add(this.TreeView.SelectedItems[i]);
                }

                // Indexes are positions in the view's RootNode list, the same indexing the
                // keyboard code and BringIntoView use.
                var currentTreeNodeIndex = this.TreeView.View.RootNode.IndexOf(this.TreeView.CurrentItem);
                var itemIndex = this.TreeView.View.RootNode.IndexOf(targetItem);
                var selectedTreeNodeIndex = this.TreeView.View.RootNode.IndexOf(this.TreeView.SelectedItem);

                // The first Shift action anchors the range at CurrentItem. On following Shift
                // actions the flag is already true, so the range starts at SelectedItem instead
                // and the anchor stays put while CurrentItem moves. Any non-Shift selection clears
                // the flag in the else branch below.
                if (this.HandleShiftKeyPressed)
                {
                    currentTreeNodeIndex = selectedTreeNodeIndex;
                }

                this.HandleShiftKeyPressed = true;

                // Target below the anchor: the target is added first, then each row from anchor to
                // target. Example: anchor 2, target 5: newitemdata becomes [row5, row2, row3,
                // row4] after skipping the repeat of row5, and selected rows outside 2..5 stay in
                // removeditemdata. Listing the target first makes it addedItems[0], which
                // ProcessItemSelection makes the CurrentItem in Extended mode.
                if (currentTreeNodeIndex < itemIndex)
                {
                    newitemdata.Add(targetItem);
                    for (; currentTreeNodeIndex <= itemIndex; currentTreeNodeIndex++)
                    {
                        var node = this.TreeView.View.RootNode[currentTreeNodeIndex];
                        var nodeContent = this.ResolveTreeNodeContent(node);
                        if (!newitemdata.Contains(nodeContent))
                        {
                            newitemdata.Add(nodeContent);
                        }

                        if (removeditemdata.Contains(nodeContent))
                        {
                            removeditemdata.Remove(nodeContent);
                        }
                    }
                }
                else
                {
                    // Target at or above the anchor: the walk starts at the target, so it is again
                    // the first entry; each index is visited once, so no duplicate check is
                    // needed.
                    while (itemIndex <= currentTreeNodeIndex)
                    {
                        var node = this.TreeView.View.RootNode[itemIndex];
                        var nodeContent = this.ResolveTreeNodeContent(node);
                        newitemdata.Add(nodeContent);
                        if (removeditemdata.Contains(nodeContent))
                        {
                            removeditemdata.Remove(nodeContent);
                        }

                        itemIndex++;
                    }
                }

                // needtoresetcurrentitem is true so that in Extended mode the first added item,
                // the target, becomes CurrentItem.
                this.ProcessItemSelection(newitemdata, removeditemdata, true, true);
            }
            else
            {
                this.HandleShiftKeyPressed = false;
                // Control with an anchor toggles the clicked item as in Multiple mode; any other
                // click becomes a single selection.
                if (CheckControlKeyPressed() && this.TreeView.CurrentItem != null && this.TreeView.SelectedItem != null)
                {
                    this.ProcessMultipleSelection(itemInfo, itemdata);
                }
                else
                {
                    this.ProcessSingleSelection(itemInfo, itemdata);
                }
            }
        }

        /// <summary>
        /// To process the selection of added and removed item in the SfTreeView
        /// </summary>
        /// <param name="addedItem">The information holds the newly added item.</param>
        /// <param name="removedItem">The information holds the removed item.</param>
        /// <param name="needtoforcelayout">Indicates whether layout need to be forceperformed or not.</param>
        /// <param name="needtoresetcurrentitem">Indicates whether current item need to be reset.</param>
        internal void ProcessItemSelection(object addedItem, object removedItem, bool needtoforcelayout = true, bool needtoresetcurrentitem = false)
        {
            // Both arguments are normalized: a List<object> is used as the same list instance, a
            // single object is wrapped in a new list, and null gives an empty list.
            var addedItems = new List<object>();
            var removedItems = new List<object>();

            var addedItemList = (addedItem as List<object>);
            var removedItemList = (removedItem as List<object>);

            if (addedItemList != null)
            {
                addedItems = addedItemList;
            }
            else if (addedItem != null)
            {
                addedItems.Add(addedItem);
            }

            if (removedItemList != null)
            {
                removedItems = removedItemList;
            }
            else if (removedItem != null)
            {
                removedItems.Add(removedItem);
            }

            // Handlers can veto through the changing event; then nothing is edited and no changed
            // event is raised.
            if (!this.TreeView.RaiseSelectionChangingEvent(addedItems, removedItems))
            {
                return;
            }

            // The flag stays set through the edits so ProcessSelectedItemsCollectionChanged,
            // ProcessSelectedItemChanged and ProcessCurrentItemChanged skip their own handling of
            // the changes made here.
            this.IsInSelection = true;
            for (int i = 0; i < addedItems.Count; i++)
            {
                var newItem = addedItems[i];
                // Each row is refreshed so its visual state redraws; the Contains check keeps an
                // item from being added twice.
                this.TreeView.LayoutManager.RefreshTreeViewItem(newItem, null);
                if (!this.TreeView.SelectedItems.Contains(newItem))
                {
                    this.TreeView.SelectedItems.Add(newItem);
                }
            }

            for (int i = 0; i < removedItems.Count; i++)
            {
                var oldItem = removedItems[i];
                // Removal needs no check; removing an item that is not present leaves the
                // collection unchanged.
                this.TreeView.LayoutManager.RefreshTreeViewItem(oldItem, null);
                this.TreeView.SelectedItems.Remove(oldItem);
            }

            // Only rows that currently have an element are animated. FullRowSelect picks the whole
            // row element, otherwise the content view's content.
            for (int i = 0; i < addedItems.Count; i++)
            {
                var itemInfo = this.TreeView.LayoutManager.GetItemInfo(addedItems[i]);
                if (itemInfo != null && itemInfo.Element != null)
                {
                    var selectedView = this.TreeView.FullRowSelect ? itemInfo.Element : (FrameworkElement)itemInfo.TreeNodeView.ContentView.Content;
                    this.AnimateSelectedItem(selectedView, itemInfo);
                }
            }

            // When the selection becomes empty, resetting is forced so UpdateSelectionProperties
            // keeps CurrentItem as the keyboard anchor rather than clearing it; SingleDeselect
            // keeps the caller's choice instead.
            if (this.TreeView.SelectedItems.Count <= 0 && this.TreeView.SelectionMode != SelectionMode.SingleDeselect)
            {
                needtoresetcurrentitem = true;
            }

            // CurrentItem choice: in Extended mode with a reset asked and something added, the
            // first added item; otherwise, if something was removed, the last removed item, which
            // is used only when a reset is asked; otherwise CurrentItem follows the last selected
            // item.
            if (this.TreeView.SelectionMode == SelectionMode.Extended & needtoresetcurrentitem && addedItems.Count > 0)
            {
                this.UpdateSelectionProperties(true, needtoresetcurrentitem, addedItems[0]);
            }
            else if (removedItems.Count > 0)
            {
                this.UpdateSelectionProperties(true, needtoresetcurrentitem, removedItems[removedItems.Count - 1]);
            }
            else
            {
                this.UpdateSelectionProperties(true, needtoresetcurrentitem);
            }

            // Forcing layout makes the container redraw rows whose selection state changed.
            if (needtoforcelayout)
            {
                TreeViewHelper.InvalidateForceLayout(this.TreeView.TreeNodeContainer);
            }

            this.IsInSelection = false;

            // Raise Selection changed event only after change the IsInSelection value
            this.TreeView.RaiseSelectionChangedEvent(addedItems, removedItems);
        }

        /// <summary>
        /// To process TreeViewItem selection properties changed.
        /// </summary>
        /// <param name="oldValue">Information holds the old selection value.</param>
        /// <param name="newValue">Information holds the new selection value.</param>
        /// <param name="isSelectedItem">Indicates whether selecteditem or currentitem selection properties changed</param>
        internal void ProcessSelectionPropertiesChanged(object oldValue, object newValue, bool isSelectedItem)
        {
            // Handles an outside assignment of SelectedItem or CurrentItem; the flag keeps the
            // collection edits here from re-entering the collection-changed handler.
            this.IsInSelection = true;
            // In single modes, when the old value is selected the whole collection is cleared
            // first, so the new value ends up alone.
            if (this.TreeView.SelectionMode == SelectionMode.Single || this.TreeView.SelectionMode == SelectionMode.SingleDeselect)
            {
                if (this.TreeView.SelectedItems.Contains(oldValue))
                {
                    this.TreeView.LayoutManager.RefreshTreeViewItem(oldValue, null);
                    this.TreeView.SelectedItems.Clear();
                }
            }

            if (newValue != null)
            {
                this.TreeView.LayoutManager.RefreshTreeViewItem(newValue, null);

                // SelectedItem goes to index 0 because UpdateSelectionProperties reads
                // SelectedItem from the first entry; CurrentItem is appended because CurrentItem
                // is read from the last entry.
                if (isSelectedItem)
                {
                    this.TreeView.SelectedItems.Insert(0, newValue);
                }
                else
                {
                    this.TreeView.SelectedItems.Add(newValue);
                }
            }

            // Realigns SelectedItem and CurrentItem with the edited collection before the flag is
            // cleared.
            this.UpdateSelectionProperties();
            this.IsInSelection = false;

            if (this.TreeView.TreeNodeContainer != null)
            {
                // ensure view change.
                TreeViewHelper.InvalidateForceLayout(this.TreeView.TreeNodeContainer);
            }
        }

        /// <summary>
        /// To process the current item property changed.
        /// </summary>
        /// <param name="oldValue">Information holds the old current item value.</param>
        /// <param name="newValue">Information holds the new current item value</param>
        internal void ProcessCurrentItemChanged(object oldValue, object newValue)
        {
            var selectionMode = this.TreeView.SelectionMode;
            // Skipped while the controller is changing selection itself, or while SuspendSelection
            // marks a focus-only move, so moving the focus border does not select the row.
            if (!this.IsInSelection && !this.SuspendSelection)
            {
                this.ProcessSelectionPropertiesChanged(oldValue, newValue, false);
            }

            // In Multiple mode the new current row is refreshed so its current-item visual
            // redraws.
            if (newValue != null && selectionMode == SelectionMode.Multiple)
            {
                this.TreeView.LayoutManager.RefreshTreeViewItem(newValue, null);
            }

            // Mirrors the value to the Forms-level tree view, comparing first so the assignment
            // happens only when the value differs.
            if (this.TreeView.FormsTreeView != null && this.TreeView.FormsTreeView.CurrentItem != newValue)
            {
                this.TreeView.FormsTreeView.CurrentItem = newValue;
            }
        }

        /// <summary>
        /// To process the selected item changed.
        /// </summary>
        /// <param name="oldValue">Information holds the old selected item value.</param>
        /// <param name="newValue">Information holds the new selected item value.</param>
        internal void ProcessSelectedItemChanged(object oldValue, object newValue)
        {
            // Outside the controller's own edits, an assigned SelectedItem is merged into
            // SelectedItems at index 0.
            if (!this.IsInSelection)
            {
                this.ProcessSelectionPropertiesChanged(oldValue, newValue, true);
            }

            // Mirrors SelectedItem to the Forms-level tree view only when it differs.
            if (this.TreeView.FormsTreeView != null && this.TreeView.FormsTreeView.SelectedItem != newValue)
            {
                this.TreeView.FormsTreeView.SelectedItem = newValue;
            }
        }

        /// <summary>
        /// To select all the node in the TreeView items.
        /// </summary>
        /// <param name="topLevelNode">The TopLevelNode has collection of child nodes</param>
        internal void SelectAll(TopLevelNode topLevelNode)
        {
            // Adds each node of the given list directly while the flag is set, then resets item
            // rows once and forces a single layout, avoiding per-item processing. This method
            // itself raises no selection events.
            var selectionMode = this.TreeView.SelectionMode;

            this.IsInSelection = true;

            for (int index = 0; index < topLevelNode.Count; index++)
            {
                var node = topLevelNode[index];

                // Stores Content when ItemsSource is set, else the node, matching what
                // ResolveTreeNodeContent returns.
                object itemdata = this.TreeView.ItemsSource == null ? node : (object)node.Content;
                this.TreeView.SelectedItems.Add(itemdata);
                itemdata = null;
                node = null;
            }

            this.TreeView.LayoutManager.ResetTreeViewItems(ItemType.Item);
            this.IsInSelection = false;

            TreeViewHelper.InvalidateForceLayout(this.TreeView.TreeNodeContainer);
        }

        /// <summary>
        /// To update the selection property.
        /// </summary>
        /// <param name="canFocusTreeView">Indicates whether TreeView object needs to be focused or not.</param>
        /// <param name="resetCurrentItem">Indicates whether SfTreeView CurrentItem needs to be reset or not.</param>
        /// <param name="currentitem">The CurrentItem need to be in current item property</param>
        internal void UpdateSelectionProperties(bool canFocusTreeView = false, bool resetCurrentItem = false,object currentitem = null)
        {
            // Empty selection: SelectedItem is cleared, and CurrentItem is cleared only when the
            // caller did not ask to keep it.
            if (this.TreeView.SelectedItems.Count <= 0)
            {
                if (!resetCurrentItem)
                {
                    this.TreeView.CurrentItem = null;
                }

                this.TreeView.SelectedItem = null;
            }
            else
            {
                // Non-empty: without a reset, CurrentItem follows the last selected item; with a
                // reset only an explicit currentitem replaces it. SelectedItem is always the first
                // entry. Example: SelectedItems [A, B, C] with no reset gives CurrentItem C and
                // SelectedItem A.
                if (!resetCurrentItem)
                {
                    var selItem = this.TreeView.SelectedItems[this.TreeView.SelectedItems.Count - 1];
                    this.TreeView.CurrentItem = selItem;
                }
                else if (currentitem != null)
                {
                    this.TreeView.CurrentItem = currentitem;
                }

                var selectedItem = this.TreeView.SelectedItems[0];
                // Comparing first avoids assigning the same SelectedItem again.
                if (this.TreeView.SelectedItem != selectedItem)
                {
                    this.TreeView.SelectedItem = selectedItem;
                }
            }

            if (canFocusTreeView)
            {
                // Programmatic focus lets following key presses reach the keyboard handler.
                this.TreeView.Focus(Windows.UI.Xaml.FocusState.Programmatic);
            }
        }

        /// <summary>
        /// To handle Keyboard interaction for the TreeView.
        /// </summary>
        /// <param name="e">KeyRoutedEventArgs provides data for KeyDown and KeyUp events that occur when you press and release a keyboard key while this TreeView has focus</param>
        internal void HandleKeyBoardInteraction(KeyRoutedEventArgs e)
        {
            if (this.TreeView.SelectionMode == SelectionMode.None)
            {
                return;
            }

            var key = e.Key;
            // Accepts VirtualKey values from Space to Down, which by the Windows key codes covers
            // Space, PageUp, PageDown, End, Home and the four arrows, plus A for the Control+A
            // combination.
            if (key >= VirtualKey.Space && key <= VirtualKey.Down || key == VirtualKey.A)
            {
                var isSingleKeyPressed = true;

                // CheckActualVirtualKey drops unsupported modifier combinations and sets
                // isSingleKeyPressed to false for supported ones.
                if (this.CheckActualVirtualKey(e.Key, ref isSingleKeyPressed))
                {

                    // In Multiple mode paging keys always take the modifier path, even with no
                    // modifier held; there they reach the single-key paging branch, which in
                    // Multiple only moves the focus border.
                    if (e.Key == VirtualKey.Home || e.Key == VirtualKey.End || e.Key == VirtualKey.PageUp || e.Key == VirtualKey.PageDown)
                    {
                        isSingleKeyPressed  = this.TreeView.SelectionMode == SelectionMode.Multiple ? false : isSingleKeyPressed;
                    }

                    this.ProcessKeyBoardInteraction(e.Key, isSingleKeyPressed);
                    // Marking the event handled stops it from routing further once the key was
                    // acted on; unsupported combinations stay unhandled.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// To process Keyboard interaction actions for the TreeView.
        /// </summary>
        /// <param name="key">Indicates which key need to be perform action.</param>
        /// <param name="isSingleKeyPressed">Indicates whether SingleKeyPressed or not</param>
        internal void ProcessKeyBoardInteraction(VirtualKey key, bool isSingleKeyPressed)
        {
            // CurrentItem is the keyboard anchor; with none, or one not found in RootNode, keys do
            // nothing.
            var itemdata = this.TreeView.CurrentItem;
            var itemindex = this.TreeView.View.RootNode.IndexOf(itemdata);
            if (this.TreeView.CurrentItem == null || itemindex < 0)
            {
                return;
            }

            if (isSingleKeyPressed)
            {
                this.ProcessSingleKeyInteraction(key, isSingleKeyPressed, itemdata, itemindex);
                return;
            }

            this.ProcessMultipleKeyInteraction(key, itemdata, itemindex);
        }

        /// <summary>
        /// To process flow control key for the TreeView.
        /// </summary>
        /// <param name="key">The information about key pressed.</param>
        /// <param name="isSingleKeyPressed">Indicates whether single key pressed or not.</param>
        /// <param name="itemdata">The model item data.</param>
        /// <param name="itemindex">The itemindex in the current collection.</param>
        internal void ProcessSingleKeyInteraction(VirtualKey key, bool isSingleKeyPressed, object itemdata, int itemindex)
        {
            var selectionMode = this.TreeView.SelectionMode;
            switch (key)
            {
                case VirtualKey.Up:
                case VirtualKey.Down:
                    // The new index is clamped to the range 0 to Count - 1. Example: Down on the
                    // last of 10 rows gives 9, the same row, so the early return below fires.
                    var newitemIndex = itemindex;
                    if (key == VirtualKey.Down)
                    {
                        newitemIndex = itemindex + 1;
                        if (itemindex + 1 >= this.TreeView.View.RootNode.Count)
                        {
                            newitemIndex = this.TreeView.View.RootNode.Count - 1;
                        }
                    }
                    else
                    {
                        newitemIndex = itemindex - 1;
                        if (itemindex - 1 < 0)
                        {
                            newitemIndex = 0;
                        }
                    }

                    object currentitemdata = this.ResolveTreeNodeContent(this.TreeView.View.RootNode[newitemIndex]);

                    if (currentitemdata == itemdata)
                    {
                        return;
                    }

                    // The target row is scrolled into view before selection changes so its row is
                    // realized.
                    this.TreeView.BringIntoView(newitemIndex, ScrollToPosition.MakeVisible);

                    // Extended: an arrow selects only the new row. Single modes: the old row is
                    // swapped for the new one in a single change. Multiple: only the focus border
                    // moves, with SuspendSelection set so the CurrentItem change does not select.
                    if (selectionMode == SelectionMode.Extended)
                    {
                        this.ProcessSingleSelection(null, currentitemdata);
                    }
                    else if (selectionMode == SelectionMode.Single || selectionMode == SelectionMode.SingleDeselect)
                    {
                        this.ProcessItemSelection(currentitemdata, itemdata, true, false);
                    }
                    else
                    {
                        this.SuspendSelection = true;
                        this.HandleCurrentItemFocusBorder(itemdata, currentitemdata);
                        this.SuspendSelection = false;
                    }

                    break;
                case VirtualKey.Space:
                    // Space acts on the current row.
                    var currentContent = this.ResolveTreeNodeContent(this.TreeView.View.RootNode[itemindex]);

                    // In SingleDeselect and Multiple, a row that is selected but not current is
                    // left alone; otherwise the current row is toggled, SingleDeselect through
                    // ProcessSingleSelection, which deselects it when it is the only selection.
                    if ((selectionMode == SelectionMode.SingleDeselect) || (selectionMode == SelectionMode.Multiple))
                    {
                        var itemInfo = this.TreeView.LayoutManager.GetItemInfo(currentContent);
                        if (itemInfo != null && !itemInfo.IsCurrentItem && itemInfo.IsSelectedItem)
                        {
                            return;
                        }

                        if (selectionMode == SelectionMode.SingleDeselect)
                        {
                            this.ProcessSingleSelection(null, currentContent);
                        }
                        else
                        {
                            this.ProcessMultipleSelection(null, currentContent);
                        }
                    }
                    else if (selectionMode == SelectionMode.Single)
                    {
                        // In Single mode Space selects the current row only when it carries the
                        // current mark; an already selected row stays selected.
                        var itemInfo = this.TreeView.LayoutManager.GetItemInfo(currentContent);
                        if (itemInfo != null && itemInfo.IsCurrentItem)
                        {
                            this.ProcessSingleSelection(null, currentContent);
                        }
                    }

                    break;
                case VirtualKey.Left:
                case VirtualKey.Right:
                    // Left on an expanded parent collapses it and Right on a collapsed parent
                    // expands it, pruning selected descendants on collapse. Otherwise the current
                    // row is added to the selection unless it already carries the current mark.
                    if (itemindex < this.TreeView.View.RootNode.Count && itemindex >= 0)
                    {
                        var node = this.TreeView.View.RootNode[itemindex];
                        if (node.HasChildNodes)
                        {
                            if (((key == VirtualKey.Left) && node.IsExpanded) ||
                                ((key == VirtualKey.Right) && !node.IsExpanded))
                            {
                                this.ProcessExpanderInteraction(node);
                                break;
                            }
                        }

                        var uwpcontent = this.ResolveTreeNodeContent(node);
                        var itemInfo = this.TreeView.LayoutManager.GetItemInfo(uwpcontent);

                        if (itemInfo != null && itemInfo.IsCurrentItem)
                        {
                            return;
                        }

                        this.ProcessItemSelection(uwpcontent, null, true, false);
                    }

                    break;
                case VirtualKey.PageUp:
                case VirtualKey.PageDown:
                case VirtualKey.Home:
                case VirtualKey.End:
                    // The target index comes from GetCurrentItemIndex, which also scrolls it into
                    // view.
                    itemindex = this.GetCurrentItemIndex(key, itemindex);
                    object uwpcurrentcontent = this.ResolveTreeNodeContent(this.TreeView.View.RootNode[itemindex]);
                    var currentItemInfo = this.TreeView.LayoutManager.GetItemInfo(uwpcurrentcontent);

                    // No change when the target row is already the current row.
                    if (currentItemInfo != null && currentItemInfo.IsCurrentItem)
                    {
                        return;
                    }

                    // Single modes swap the selection to the target. Other modes move only the
                    // focus border, so both rows are refreshed and layout is forced explicitly,
                    // since no selection change runs that step.
                    if (selectionMode == SelectionMode.Single || selectionMode == SelectionMode.SingleDeselect)
                    {
                        this.ProcessItemSelection(uwpcurrentcontent, itemdata, true, false);
                    }
                    else
                    {
                        this.SuspendSelection = true;
                        this.HandleCurrentItemFocusBorder(itemdata, uwpcurrentcontent);
                        this.SuspendSelection = false;
                        this.TreeView.LayoutManager.RefreshTreeViewItem(itemdata, null);
                        this.TreeView.LayoutManager.RefreshTreeViewItem(uwpcurrentcontent, null);

                        TreeViewHelper.InvalidateForceLayout(this.TreeView.TreeNodeContainer);
                    }

                    break;
            }
        }

        /// <summary>
        /// To process combination of flow control key and control key for the TreeView.
        /// </summary>
        /// <param name="key">The information about key pressed.</param>
        /// <param name="itemdata">The model item data.</param>
        /// <param name="itemindex">The itemindex in the current collection.</param>
        internal void ProcessMultipleKeyInteraction(VirtualKey key, object itemdata, int itemindex)
        {
            var selectionMode = this.TreeView.SelectionMode;
            switch (key)
            {
                case VirtualKey.Up:
                case VirtualKey.Down:
                    // Modifier plus arrow does nothing in the single modes; Multiple treats it
                    // like a plain arrow, which only moves the focus border.
                    if (selectionMode == SelectionMode.Single || selectionMode == SelectionMode.SingleDeselect)
                    {
                        return;
                    }
                    else if (selectionMode == SelectionMode.Multiple)
                    {
                        this.ProcessSingleKeyInteraction(key, true, itemdata, itemindex);
                        return;
                    }

                    // Same clamping as the plain arrow case, so moving past the first or last row
                    // returns early.
                    var newitemIndex = itemindex;
                    if (key == VirtualKey.Down)
                    {
                        newitemIndex = itemindex + 1;
                        if (itemindex + 1 >= this.TreeView.View.RootNode.Count)
                        {
                            newitemIndex = this.TreeView.View.RootNode.Count - 1;
                        }
                    }
                    else
                    {
                        newitemIndex = itemindex - 1;
                        if (itemindex - 1 < 0)
                        {
                            newitemIndex = 0;
                        }
                    }

                    object currentitemdata = this.ResolveTreeNodeContent(this.TreeView.View.RootNode[newitemIndex]);

                    if (currentitemdata == itemdata)
                    {
                        return;
                    }

                    // Shift plus arrow in Extended mode. If the current row has the focus mark but
                    // is not selected, as after a Control plus arrow move, a range is built:
                    // forcing HandleShiftKeyPressed to true anchors ProcessExtendedSelection at
                    // SelectedItem, and the flag is cleared afterwards.
                    if (CheckShiftKeyPressed())
                    {
                        var currentItemInfo = this.TreeView.LayoutManager.GetItemInfo(this.TreeView.CurrentItem);
                        if (currentItemInfo != null && currentItemInfo.IsCurrentItem && !currentItemInfo.IsSelectedItem)
                        {
                            this.HandleShiftKeyPressed = true;
                            this.ProcessExtendedSelection(null, true, currentitemdata);
                            this.HandleShiftKeyPressed = false;
                        }
                        else if (key == VirtualKey.Down)
                        {
                            if (this.TreeView.SelectedItems.Contains(currentitemdata))
                            {
                                this.ProcessItemSelection(currentitemdata, itemdata, true, true);
                            }
                            else
                            {
                                this.ProcessItemSelection(currentitemdata, null, true, true);
                            }
                        }
                        else if (key == VirtualKey.Up)
                        {
                            if (this.TreeView.SelectedItems.Contains(currentitemdata))
                            {
                                this.ProcessItemSelection(currentitemdata, itemdata, true, true);
                            }
                            else
                            {
                                this.ProcessItemSelection(currentitemdata, null, true, true);
                            }
                        }
                    }
                    else if (CheckControlKeyPressed())
                    {
                        this.TreeView.BringIntoView(newitemIndex, ScrollToPosition.MakeVisible);
                        this.SuspendSelection = true;
                        this.HandleCurrentItemFocusBorder(itemdata, currentitemdata);
                        this.SuspendSelection = false;
                    }

                    break;
                case VirtualKey.Space:
                    // In Multiple mode Control plus Space acts as a plain Space toggle; in
                    // Extended mode it toggles the current row.
                    if (selectionMode == SelectionMode.Multiple)
                    {
                        this.ProcessSingleKeyInteraction(key, true, itemdata, itemindex);
                    }
                    else if (selectionMode == SelectionMode.Extended)
                    {
                        var itemdatainfo = this.TreeView.LayoutManager.GetItemInfo(itemdata);
                        this.ProcessMultipleSelection(null, itemdata);
                    }

                    break;
                // Control plus A selects every item, and only in Extended mode.
                case VirtualKey.A:
                    if (selectionMode == SelectionMode.Extended)
                    {
                        this.TreeView.SelectAll();
                    }

                    break;
                case VirtualKey.PageUp:
                case VirtualKey.PageDown:
                case VirtualKey.Home:
                case VirtualKey.End:
                    // Shift plus a paging key in Extended mode selects a range from the anchor to
                    // the computed row.
                    if (selectionMode == SelectionMode.Extended && CheckShiftKeyPressed())
                    {
                        itemindex = this.GetCurrentItemIndex(key, itemindex);
                        itemdata = this.ResolveTreeNodeContent(this.TreeView.View.RootNode[itemindex]);
                        this.ProcessExtendedSelection(null, true, itemdata);
                    }
                    else
                    {
                        // Other combinations reuse the single-key paging branch, which replaces
                        // the selection in the single modes and moves only the focus border in the
                        // others.
                        bool isSingleKeyPressed = selectionMode == SelectionMode.Multiple || CheckControlKeyPressed();
                        this.ProcessSingleKeyInteraction(key, !isSingleKeyPressed, itemdata, itemindex);
                    }

                    break;
            }
        }

        /// <summary>
        /// To handle the currentitem and focuseditem focus border visual.
        /// </summary>
        /// <param name="previousitemdata">The previous item data.</param>
        /// <param name="currentitemdata">The current item data.</param>
        internal bool HandleCurrentItemFocusBorder(object previousitemdata, object currentitemdata)
        {
            // Focus-only moves still raise the changing and changed events, with empty added and
            // removed lists, so handlers can veto the move; false is returned when vetoed.
            var emptyitemslist = new List<object>();
            if (!this.TreeView.RaiseSelectionChangingEvent(emptyitemslist, emptyitemslist))
            {
                return false;
            }

            // IsCurrentItem is flipped on rows that have item info; a null info is skipped.
            if (previousitemdata != null)
            {
                var previousitemInfo = this.TreeView.LayoutManager.GetItemInfo(previousitemdata);
                if (previousitemInfo != null)
                {
                    previousitemInfo.IsCurrentItem = false;
                }
            }

            if (currentitemdata != null)
            {
                var currentitemInfo = this.TreeView.LayoutManager.GetItemInfo(currentitemdata);
                if (currentitemInfo != null)
                {
                    currentitemInfo.IsCurrentItem = true;
                }

                // Setting CurrentItem runs its property handler; callers set SuspendSelection
                // around this call so that handler does not select the row.
                this.TreeView.CurrentItem = currentitemdata;
            }

            this.TreeView.RaiseSelectionChangedEvent(emptyitemslist, emptyitemslist);
            return true;
        }

        /// <summary>
        /// To handle selectioncollection related tasks.
        /// </summary>
        /// <param name="e">The selected collection item.</param>
        protected internal virtual void ProcessSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Outside edits of SelectedItems, made while the flag is clear, realign SelectedItem
            // and CurrentItem, reset item rows and refresh the container; edits made by this
            // controller skip that work.
            var selectionMode = this.TreeView.SelectionMode;
            if (!this.IsInSelection)
            {
                this.IsInSelection = true;
                this.UpdateSelectionProperties();
                this.TreeView.LayoutManager.ResetTreeViewItems(ItemType.Item);
                this.TreeView.RefreshTreeNodeContainer();
                this.IsInSelection = false;
            }

            // The Forms-level SelectedItems is pointed at this same collection instance when the
            // two references differ.
            if (this.TreeView.FormsTreeView != null && (ObservableCollection<object>)this.TreeView.FormsTreeView.SelectedItems != this.TreeView.SelectedItems)
            {
                this.TreeView.FormsTreeView.SelectedItems = this.TreeView.SelectedItems;
            }
        }

        #endregion

        #region protected Methods

        /// <summary>
        /// To animate the selected item.
        /// </summary>
        /// <param name="selectedView">FrameworkElement that has to be animated.</param>
        /// <param name="itemInfo">Information about the selected framework element.</param>
        protected virtual void AnimateSelectedItem(FrameworkElement selectedView, TreeViewItemInfoBase itemInfo)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// To check whether shift key pressed or not.
        /// </summary>
        /// <returns>Returns the true or false value if shiftkeypressed or not.</returns>
        static bool CheckShiftKeyPressed()
        {
            // GetAsyncKeyState reads the key's state at the moment of the call, and testing the
            // Down flag ignores the Locked bit.
            if (Window.Current.CoreWindow.GetAsyncKeyState(VirtualKey.Shift).HasFlag(CoreVirtualKeyStates.Down))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// To check whether control key pressed or not.
        /// </summary>
        /// <returns>Returns the true or false value if control keypressed or not.</returns>
        static bool CheckControlKeyPressed()
        {
            if (Window.Current.CoreWindow.GetAsyncKeyState(VirtualKey.Control).HasFlag(CoreVirtualKeyStates.Down))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// To check whether alt key pressed or not.
        /// </summary>
        /// <returns>Returns the true or false value if alt keypressed or not.</returns>
        static bool CheckAltKeyPressed()
        {
            // VirtualKey.Menu is the Alt key.
            if (Window.Current.CoreWindow.GetAsyncKeyState(VirtualKey.Menu).HasFlag(CoreVirtualKeyStates.Down))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// To remove items in selected items collection.
        /// </summary>
        /// <param name="treeViewNode">The TreeViewNode to get child nodes of the particular node.</param>
        /// <returns>Returns the removeitems.</returns>
        private List<object> RemoveSelectedTreeNodeItems(TreeViewNode treeViewNode)
        {
            // Recursively collects every selected descendant, depth first: a child's own selected
            // descendants come before the child. Example: P with selected child C1 whose selected
            // child is G gives [G, C1].
            var removeitems = new List<object>();
            for (int i = 0; i < treeViewNode.ChildNodes.Count; i++)
            {
                var node = treeViewNode.ChildNodes[i];

                if (node.HasChildNodes)
                {
                    var removeitemdata = this.RemoveSelectedTreeNodeItems(node);

                    for (int j = 0; j < removeitemdata.Count; j++)
                    {
                        removeitems.Add(removeitemdata[j]);
                    }

                    var itemdata = this.ResolveTreeNodeContent(node);

                    if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(itemdata))
                    {
                        removeitems.Add(itemdata);
                    }
                }
                else
                {
                    var itemdata = this.ResolveTreeNodeContent(node);
                    if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(itemdata))
                    {
                       removeitems.Add(itemdata);
                    }
                }
            }

            return removeitems;
        }

        /// <summary>
        /// To resolve treenode object.
        /// </summary>
        /// <param name="itemdata">The model item data.</param>
        /// <returns>Returns the actual data object of the treenode.</returns>
        private object ResolveTreeNodeContent(object itemdata)
        {
            if (itemdata == null)
            {
                return null;
            }

            // Looks up the node in RootNode, then returns its Content when ItemsSource is set,
            // else the node itself; this is the form SelectedItems holds. A null input gives null.
            var node = this.TreeView.View.RootNode.GetNode(itemdata, false);
            if (this.TreeView.ItemsSource != null)
            {
                return node.Content;
            }

            return node;
        }

        /// <summary>
        /// To process single action of key interaction.
        /// </summary>
        /// <param name="key">The key pressed.</param>
        /// <param name="isSingleKeyPressed">Indicates whether single key pressed or not.</param>
        /// <returns>Returns the key pressed is actual key or not.</returns>
        private bool CheckActualVirtualKey(VirtualKey key, ref bool isSingleKeyPressed)
        {
            // With no modifier held, or for Left and Right with any modifiers, the key counts as a
            // single key. Plain A passes here too; the single-key handler has no case for it, so
            // it is only marked handled.
            if ((!CheckShiftKeyPressed() && !CheckControlKeyPressed() && !CheckAltKeyPressed()) || (key == VirtualKey.Left || key == VirtualKey.Right))
            {
                return true;
            }

            // Accepted combinations: Control plus A, Shift or Control plus Up or Down, Control
            // plus Space, and Shift or Control plus PageUp, PageDown, Home or End; these mark a
            // modifier press. Anything else, such as Alt plus Up or Shift plus Space, returns
            // false and stays unhandled.
            if (((key == VirtualKey.A) && CheckControlKeyPressed()) || (((key == VirtualKey.Down) || (key == VirtualKey.Up)) && (CheckShiftKeyPressed() || CheckControlKeyPressed())) ||
                 ((key == VirtualKey.Space) && CheckControlKeyPressed()) || (((key == VirtualKey.PageDown) || (key == VirtualKey.PageUp) || (key == VirtualKey.Home) || (key == VirtualKey.End)) && (CheckShiftKeyPressed() || CheckControlKeyPressed())))
            {
                isSingleKeyPressed = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// To get the current SfTreeView node index.
        /// </summary>
        /// <param name="key">The information about key pressed.</param>
        /// <param name="itemindex">The itemindex in the current collection.</param>
        /// <returns>Returns the current item index.</returns>
        private int GetCurrentItemIndex(VirtualKey key, int itemindex)
        {
            VisibleLinesCollection visibleLineCollection = this.TreeView.LayoutManager.GetVisibleLines();
            var pageCount = visibleLineCollection.Count - 1;
            var minVisibleIndex = visibleLineCollection[0].LineIndex;
            var maxVisibleIndex = visibleLineCollection[visibleLineCollection.Count - 1].LineIndex;
            var scrollposition = ScrollToPosition.Start;
            if (key == VirtualKey.PageDown)
            {
                if (itemindex >= minVisibleIndex && itemindex < maxVisibleIndex)
                {
                    itemindex = maxVisibleIndex;
                }
                else
                {
                    itemindex = maxVisibleIndex + pageCount;
                }

                if (itemindex >= this.TreeView.View.RootNode.Count)
                {
                    itemindex = this.TreeView.View.RootNode.Count - 1;
                }

                // PageDown and End scroll so the target sits at the end of the view; PageUp and
                // Home keep Start, putting it at the top.
                scrollposition = ScrollToPosition.End;
            }
            else if (key == VirtualKey.PageUp)
            {
                if (itemindex > minVisibleIndex && itemindex <= maxVisibleIndex)
                {
                    itemindex = minVisibleIndex;
                }
                else
                {
                    itemindex = minVisibleIndex - pageCount;
                }

                if (itemindex < 0)
                {
                    itemindex = 0;
                }
            }
            else if (key == VirtualKey.End)
            {
                itemindex = this.TreeView.View.RootNode.Count - 1;
                scrollposition = ScrollToPosition.End;
            }
            else if (key == VirtualKey.Home)
            {
                itemindex = 0;
            }

            // Scrolls the target into view before returning its index, so callers find the row
            // realized.
            this.TreeView.BringIntoView(itemindex, scrollposition);
            return itemindex;
        }
        #endregion
    }
}
