/*
 * Extension helpers that let the tree view's layout code work on UWP elements: they place or clear
 * child views, toggle and read visibility, arrange items, read and set the vertical scroll offset,
 * and decide when an item view must reload its templates. The template helpers work as a chain:
 * GetDataTemplate resolves the current Xamarin.Forms template,
 * ValidateExpanderAndContentViewToRefresh compares it with the template the native node view
 * holds, and both validation methods only raise the item's reload flags, leaving the reload to
 * whoever reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Syncfusion.UWP.TreeView;

namespace Syncfusion.UWP.TreeView.Control.Helpers
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    internal static class TreeViewHelper
    {
        /// <summary>
        /// Only schedules a new measure pass; nothing is measured or arranged synchronously here.
        /// </summary>
        internal static void InvalidateForceLayout(this UIElement view)
        {
            view.InvalidateMeasure();
        }

        /// <summary>
        /// A ContentControl has its Content replaced by the child, and the method returns there. A
        /// Panel gets the child appended at the end, and only once, so repeated calls do not
        /// duplicate it. A null child or any other element type is ignored.
        /// </summary>
        internal static void AddChildInView(this UIElement element, UIElement child, bool needtorefreshchild = false, int index = 0)
        {
            if (child == null)
                return;

            var content = element as ContentControl;

            if (content != null)
            {
                content.Content = child;
                return;
            }

            if (element is Panel)
            {
                var panel = element as Panel;
                if (!panel.Children.Contains(child))
                {
                    panel.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// Only a Panel with at least one child is cleared; for any other element type this does
        /// nothing.
        /// </summary>
        internal static void RemoveChildrens(this UIElement element, bool needToRefresh = false)
        {
            var content = element as Panel;
            if (content != null && content.Children.Count > 0)
            {
                content.Children.Clear();
            }
        }

        /// <summary>
        /// The result is true when the element is collapsed, so true means hidden.
        /// </summary>
        internal static bool CheckItemVisibility(this UIElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
                return true;
            else
                return false;
        }

        internal static void SetItemVisibility(this UIElement element, bool isVisible)
        {
            element.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        internal static void LayoutItem(this UIElement element, double x, double y, double width, double height)
        {
            element.Arrange(new Windows.Foundation.Rect(x, y, width, height));
        }

        /// <summary>
        /// Expects a ContentControl and reports whether it currently holds any content.
        /// </summary>
        internal static bool ContainsChildren(this UIElement element)
        {
            return ((element as ContentControl).Content) != null;
        }

        /// <summary>
        /// Enumeration is deferred and each item is cast as it is yielded, so a wrong element type
        /// throws at iteration time, not when this is called.
        /// </summary>
        internal static IEnumerable<T> ToList<T>(this IEnumerable items)
        {
            foreach (var item in items)
                yield return (T)item;
        }

        /// <summary>
        /// Clamps the requested offset into the scrollable range, then scrolls on the UI dispatcher
        /// without waiting for the caller.
        /// </summary>
        internal static async void UpdateScrollPosition(this SfTreeView treeView, double position, bool disableAnimation)
        {
            var scrollPosition = position;
            // Keeps the viewport from running past the end. Example: position 900, viewport height
            // 300, extent 1000 gives 1200 > 1000, so the offset becomes 700.
            if (scrollPosition + treeView.ExtendedScrollView.Height > treeView.TreeNodeContainer.TotalExtent)
            {
                scrollPosition = (int)(treeView.TreeNodeContainer.TotalExtent - treeView.ExtendedScrollView.Height);
            }
            // When the extent is smaller than the viewport, the subtraction above goes negative
            // (extent 200, height 300 gives -100), so it is clamped to 0.
            scrollPosition = scrollPosition < 0 ? 0 : scrollPosition;

            await treeView.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // Layout is refreshed first so ChangeView works against the current extent. The
                // null arguments keep the horizontal offset and the zoom factor unchanged.
                treeView.ExtendedScrollView.UpdateLayout();
                treeView.ExtendedScrollView.ChangeView(null, scrollPosition, null, disableAnimation);
            });
        }


        internal static double GetNativeScrollOffset(this ScrollViewer nativeScrollView)
        {
            return nativeScrollView.VerticalOffset;
        }

        #region TreeViewItem
        /// <summary>
        /// Chooses the Forms tree view's ExpanderTemplate or ItemTemplate. If that template is a
        /// DataTemplateSelector, it is resolved for this item's node, with the Forms tree view as
        /// the container.
        /// </summary>
        internal static Xamarin.Forms.DataTemplate GetDataTemplate(this SfTreeView nativetTreeView, TreeViewItemInfoBase treeViewItemInfo, bool isExpanderView)
        {
            var formsTreeView = nativetTreeView.FormsTreeView;
            var dataTemplate = isExpanderView ? (formsTreeView.ExpanderTemplate) : (formsTreeView.ItemTemplate);
            var selector = dataTemplate as Xamarin.Forms.DataTemplateSelector;
            if (selector != null)
                dataTemplate = selector.SelectTemplate(treeViewItemInfo.Node as object, formsTreeView);
            return dataTemplate;
        }

        internal static Xamarin.Forms.DataTemplate ValidateExpanderAndContentViewToRefresh(this SfTreeView treeView, TreeViewItemInfoBase itemInfoBase, bool isExpanderView)
        {
            var formsDataTemplate = GetDataTemplate(treeView, itemInfoBase, isExpanderView);
            var nativeTreeNode = itemInfoBase.TreeNodeView;
            if (nativeTreeNode == null)
                return null;
            // A template that differs from the one cached on the native node view marks the
            // expander or the content for reload. Flags are only ever set here, never cleared.
            if (isExpanderView && (nativeTreeNode.ExpanderTemplate != formsDataTemplate) && !itemInfoBase.NeedToReloadExpanderView)
                itemInfoBase.NeedToReloadExpanderView = true;
            else if (!isExpanderView && (nativeTreeNode.ContentViewTemplate != formsDataTemplate) && !itemInfoBase.NeedToReloadContentView)
                itemInfoBase.NeedToReloadContentView = true;
            return formsDataTemplate;
        }

        internal static void ValidateExpanderView(this SfTreeView treeView, TreeViewItemInfoBase itemInfoBase)
        {
            if (itemInfoBase.TreeNodeView == null)
                return;
            var showExpanderAnimation = itemInfoBase.Node.ShowExpanderAnimation;
            var expanderView = itemInfoBase.TreeNodeView.ExpanderView.Content as ProgressRing;
            // The expander content should be a ProgressRing exactly when the node asks for the
            // expander animation. A mismatch in either direction flags the expander view for
            // reload.
            if ((showExpanderAnimation && expanderView == null) ||
                    (!showExpanderAnimation && expanderView != null && !itemInfoBase.NeedToReloadExpanderView))
                itemInfoBase.NeedToReloadExpanderView = true;
        }
        #endregion
    }
}
