/*
 * Lays out tree view items inside a scrolling container. The measure pass makes the panel as tall
 * as the whole tree (TotalExtent), so the scroll owner can scroll over every item. It works out
 * the usable viewport size, updates the axis, ensures the item views exist, and measures each
 * visible item at the line height given by the layout manager; arrange is left to ArrangeItems.
 * The VerticalScrollBarOffset dependency property passes each new offset into the base
 * ScrollOffset. ViewPortSize must be set from outside before measuring, because item widths and
 * the available size both depend on it.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace Syncfusion.UWP.TreeView
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    internal class TreeNodeContainer : TreeNodesContainerBase
    {
        #region Dependency Properties

        /// <summary>
        /// The backing store for the <see cref="VerticalScrollBarOffset"/> property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarOffsetProperty =
            DependencyProperty.Register("VerticalScrollBarOffset", typeof(double), typeof(TreeNodeContainer), new PropertyMetadata(double.NegativeInfinity, (sender, args) =>
             {
                 // The default is negative infinity, so the first real offset, even 0, counts as a
                 // change and reaches ScrollOffset.
                 var container = sender as TreeNodeContainer;
                 if (container != null)
                     container.ScrollOffset = (double)args.NewValue;
             }));

        #endregion

        #region Properties

        public double VerticalScrollBarOffset
        {
            get { return (double)GetValue(VerticalScrollBarOffsetProperty); }
            set { this.SetValue(VerticalScrollBarOffsetProperty, value); }
        }

        internal Size ViewPortSize { get; set; }
        #endregion

        #region Measure ArrangeOverride Overrides

        /// <summary>
        /// Each item is measured at the viewport width and the height of its line. Children are
        /// expected to be TreeViewItem instances.
        /// </summary>
        internal void MeasureTreeViewItems()
        {
            var width = this.ViewPortSize.Width;

            for (int i = 0; i < this.Children.Count; i++)
            {
                var partialItem = this.Children[i];
                if (partialItem != null)
                {
                    if (partialItem == null || partialItem.Visibility == Visibility.Visible)
                    {
                        var item = partialItem as TreeViewItem;
                        // A child whose index has no visible line info is skipped and keeps its
                        // previous measurement.
                        var lineInfo = this.TreeViewLayoutManager.GetVisibleLineInfo(item.TreeViewItemInfo.ItemIndex);
                        if (lineInfo != null)
                            item.Measure(new Size(width, lineInfo.Size));
                    }
                }
            }
        }

        /// <summary>
        /// Measures the size in layout required for child elements and determines the
        /// size of the <see cref="T:Syncfusion.UWP.TreeView.TreeNodeContainer"/> control.
        /// </summary>
        /// <param name="constraint">An upper limit <see cref="T:Windows.Foundation.Size"/> that should not be exceeded.</param>
        /// <returns>The <see cref="T:Windows.Foundation.Size"/> that represents the desired size of the element.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // With no layout manager or no content, there is nothing to lay out. A finite
            // constraint is returned unchanged; otherwise an empty size is returned, because a
            // measure result must be finite.
            if (this.TreeViewLayoutManager == null || this.TotalExtent <= 0)
            {
                if (!double.IsInfinity(constraint.Width) && !double.IsInfinity(constraint.Height))
                    return constraint;
                else
                    return new Size();
            }
            // The desired height is forced to the full extent, not the viewport. Example: 50 lines
            // of 40 px request 2000 px of height.
            if (constraint.Height != TotalExtent)
                constraint.Height = TotalExtent;
            var size = this.GetAvailableSize(constraint);
            this.UpdateAxis(size);
            // EnsureItems runs before MeasureTreeViewItems, because the latter only measures the
            // views already in Children.
            EnsureItems();
            MeasureTreeViewItems();
            return constraint;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.ArrangeItems(finalSize);
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Without a ScrollOwner the result is an empty 0 by 0 size.
        /// </summary>
        Size GetAvailableSize(Size constraint)
        {
            var size = new Size();
            if (this.ScrollOwner != null)
            {
                // An owner whose ActualWidth or ActualHeight is 0 has not been laid out yet. In
                // that case the size falls back to ViewPortSize, or to the constraint when the
                // viewport is infinite.
                size.Width = ((this.ScrollOwner.ActualWidth == 0) && !Double.IsNaN(this.ScrollOwner.ActualWidth) && !double.IsInfinity(this.ScrollOwner.ActualWidth)) ? (!double.IsInfinity(ViewPortSize.Width) ? ViewPortSize.Width : constraint.Width) : this.ScrollOwner.ActualWidth;
                size.Height = ((this.ScrollOwner.ActualHeight == 0) && !Double.IsNaN(this.ScrollOwner.ActualHeight) && !double.IsInfinity(this.ScrollOwner.ActualHeight)) ? (!double.IsInfinity(ViewPortSize.Height) ? ViewPortSize.Height : constraint.Height) : this.ScrollOwner.ActualHeight;
                // Caps each dimension at the viewport. Example: owner width 500 with a viewport
                // width of 400 yields 400.
                if (this.ScrollOwner.ActualWidth != ViewPortSize.Width)
                {
                    if (this.ScrollOwner.ActualWidth > ViewPortSize.Width)
                    {
                        size.Width = ViewPortSize.Width;
                    }
                }
                if (this.ScrollOwner.ActualHeight != ViewPortSize.Height)
                {
                    if (this.ScrollOwner.ActualHeight > ViewPortSize.Height)
                    {
                        size.Height = ViewPortSize.Height;
                    }
                }
            }
            return size;
        }


        #endregion
    }
}
