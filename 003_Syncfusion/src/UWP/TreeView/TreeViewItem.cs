using Syncfusion.TreeView.Engine;
using Syncfusion.UWP.TreeView.Control;
using Syncfusion.UWP.TreeView.Control.Helpers;
using Syncfusion.XForms.TreeView;
using System;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// TreeViewItem that needs to be customized as per the TreeViewItemInfo structure.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class TreeViewItem : ContentControl, IDisposable
    {
        /// <summary>
        /// Stores the current TreeViewItemInfo.
        /// </summary>
        public TreeViewItemInfoBase TreeViewItemInfo { get; internal set; }

        /// <summary>
        /// Dispose all the internal items.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds child view for all the internal items.
        /// </summary>
        internal void AddChild(UIElement child, int index = 0)
        {
            TreeViewHelper.AddChildInView(this, child, true, index);
        }

        /// <summary>
        /// Returns null when the template has no part named BorderContent or has not been applied
        /// yet, so every caller checks for null.
        /// </summary>
        internal Border GetBorderItem()
        {
            return GetTemplateChild("BorderContent") as Border;
        }

        /// <summary>
        /// Measure override items.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Border and content are measured with row-specific widths before the base measure
            // runs.
            OnLayoutView(availableSize, true);
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Arrange override items.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base arrange runs first, then OnLayoutView arranges border and content again, so
            // the indented positions replace the default ones.
            base.ArrangeOverride(finalSize);
            OnLayoutView(finalSize, false);
            return finalSize;
        }

        /// <summary>
        /// Layout view for all the internal items.
        /// </summary>
        /// <param name="size">Size of the items</param>
        /// <param name="isMeasure">Calls while measuring.</param>
        private void OnLayoutView(Size size, bool isMeasure)
        {
            // A zero-sized pass has nothing to lay out.
            if (size.IsEmpty || size.Height == 0 || size.Width == 0)
                return;
            
            // TreeViewItemInfo must be set before the first non-empty layout pass, because nothing
            // here checks it for null.
            var treeView = TreeViewItemInfo.TreeView;
            int expanderWidth = (int)treeView.ExpanderWidth;
            // Each level shifts the row by one indentation step. For example, Level 2 with
            // Indentation 20 gives an offset of 40.
            double indentation = TreeViewItemInfo.Node.Level * treeView.Indentation;
            var borderView = GetBorderItem();
            var position = treeView.ExpanderPosition;

            if (isMeasure)
            {
                if (borderView != null)
                {
                    // With FullRowSelect the border covers the whole row. Otherwise it leaves out
                    // the indentation and the expander: width 300, indentation 40 and expander 32
                    // give a border 228 wide.
                    if (treeView.FullRowSelect)
                        borderView.Measure(new Size(size.Width, size.Height));
                    else
                        borderView.Measure(new Size((size.Width - (Math.Abs(indentation + expanderWidth))), size.Height));
                }

                (Content as TreeNodeView).Measure(new Size(size.Width - indentation, size.Height));
                return;
            }

            // Layout for items
            if (borderView != null)
            {
                // With the expander at End, the border starts right after the indentation and the
                // expander takes the trailing space. Otherwise the border starts after both.
                if (treeView.FullRowSelect)
                    borderView.Arrange(new Rect(0, 0, size.Width, size.Height));
                else if (position == ExpanderPosition.End)
                    borderView.Arrange(new Rect(indentation, 0, size.Width - (Math.Abs(indentation + expanderWidth)), size.Height));
                else
                    borderView.Arrange(new Rect(indentation + expanderWidth, 0, size.Width - (Math.Abs(indentation + expanderWidth)), size.Height));
            }

            (Content as TreeNodeView).Arrange(new Rect(indentation, 0, size.Width - indentation, size.Height));
        }

        /// <summary>
        /// Tapped event handled here.
        /// </summary>
        private void TreeViewItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Taps, double taps and long presses all go through one path, tagged with their
            // gesture.
            ProcessTreeViewTouchEvents(TouchGesture.Clicked, e.GetPosition(this));
        }

        /// <summary>
        /// Holding event handled here.
        /// </summary>
        private void TreeViewItem_Holding(object sender, HoldingRoutedEventArgs e)
        {
            ProcessTreeViewTouchEvents(TouchGesture.LongPress, e.GetPosition(this));
        }

        /// <summary>
        /// Double tapped event handled here.
        /// </summary>
        private void TreeViewItem_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            ProcessTreeViewTouchEvents(TouchGesture.DoubleTap, e.GetPosition(this));
        }

        /// <summary>
        /// Selection at given point.
        /// </summary>
        /// <param name="touchGesture">Gestures of the point.</param>
        /// <param name="gestureRecognizer">Reference item to point.</param>
        private void ProcessTreeViewTouchEvents(TouchGesture touchGesture, Point gestureRecognizer)
        {
            // Gestures select a row here only when FullRowSelect is on and an item info is
            // attached.
            if (TreeViewItemInfo == null || !TreeViewItemInfo.TreeView.FullRowSelect)
                return;
            
            SfTreeView treeView = TreeViewItemInfo.TreeView;
            // The point is converted from item-local to window coordinates before the selection
            // controller receives it.
            Point currentpoint = TransformToVisual(null).TransformPoint(gestureRecognizer);
            treeView.SelectionController.HandleTouchInteraction(touchGesture, TreeViewItemInfo, currentpoint, false);
        }
    }
}
