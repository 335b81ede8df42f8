/*
 * Builds and refreshes the UWP views that show tree view nodes. CreateView has CreateTreeNodeView
 * build a TreeNodeView with two ContentPresenters, one for the expander and one for the content,
 * and stores it on the item info. UpdateView later fills those presenters through
 * UpdateTreeNodeView: first expander visibility, then the expander's glyph, image or data context,
 * then the content's text or data context. Creation and update both branch on whether the tree
 * view supplies an ExpanderTemplate or ItemTemplate. Without a template a TextBlock is built and
 * filled directly; with one, the template's root element gets the node as DataContext. Every
 * create and update path reads the shared TreeView reference, and Dispose clears it.
 */
using System;
using Syncfusion.XForms.UWP.TreeView;
using Xamarin.Forms.Internals;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Syncfusion.TreeView.Engine;
using Windows.UI.Xaml.Media.Imaging;

namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// A base class for UWP platform tree view adapter.
    /// It is used to create a tree node view based on the visible nodes.
    /// </summary>
    [Preserve(AllMembers = true)]
    internal class TreeViewAdapter : DependencyObject, IDisposable
    {
        #region Construction
        public TreeViewAdapter() { }
        #endregion
     
        #region Properties        
        /// <summary>
        /// Gets the SfTreeView control.
        /// </summary>  
        public SfTreeView TreeView
        {
            // Only code inside the assembly can assign this. The create and update paths
            // dereference it without a null check, so it must be set before any view is created or
            // updated.
            get;
            internal set;
        }
        #endregion

        #region Implementation

        public virtual int ItemCount
        {
            get
            {
                // Returns 0 instead of throwing when the tree view, its view or its root node is
                // missing, for example after Dispose has cleared TreeView.
                if (this.TreeView == null || this.TreeView.View == null || this.TreeView.View.RootNode == null)
                    return 0;

                return this.TreeView.View.RootNode.Count;
            }
        }

        /// <summary>
        /// Performs application - defined tasks associated with 
        /// freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Takes the managed cleanup path, which drops the TreeView reference so ItemCount then
            // falls back to 0.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Public methods

        public virtual TreeNodeView CreateView(TreeViewItem treeViewItem,int viewType)
        {
            // CreateTreeNodeView stores the new view on the item info instead of returning it, so
            // the result is read back from there.
            var info = treeViewItem.TreeViewItemInfo;
            CreateTreeNodeView(info);

            return info.TreeNodeView;
        }

        /// <summary>
        /// Updates the actual view through the specified node. In addition, the position is sent from the view instance.
        /// </summary>
        /// <param name="itemView">The recycled view</param>
        /// <param name="position">The position of the data item within the view which will be displayed</param>
        public virtual void UpdateView(TreeNodeView itemView, int position)
        {
            TreeNodeView nodeView = itemView as TreeNodeView;
            // The node at position, which must be below ItemCount, only decides whether the update
            // runs at all. The views themselves are filled from the node held by the view's own
            // item info.
            this.UpdateTreeNodeView(this.TreeView.View.RootNode[position], nodeView);
        }

        internal static FrameworkElement CreateProgressIndicatorView(TreeViewItemInfoBase itemInfoBase)
        {
            ProgressRing progressIndicatorContent = new ProgressRing();
            // IsActive makes the ring spin as soon as it is shown.
            progressIndicatorContent.IsActive = true;
            return progressIndicatorContent;
        }

        internal static void UpdateExpanderVisibility(FrameworkElement view, bool hasChildNodes)
        {
            // Collapsed takes the presenter out of layout, so a leaf node reserves no space for an
            // expander.
            view.Visibility = hasChildNodes ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Internal Method

        internal virtual void CreateTreeNodeView(TreeViewItemInfoBase itemInfo)
        {
            itemInfo.TreeNodeView = new TreeNodeView();
            var nodeView = itemInfo.TreeNodeView as TreeNodeView;
            nodeView.TreeViewItemInfo = itemInfo;
            // When ShowExpanderAnimation is true, the expander slot gets an active progress ring
            // instead of the glyph or template element. This choice is made only when the view is
            // created.
            var expanderView = itemInfo.Node.ShowExpanderAnimation == true ? CreateProgressIndicatorView(itemInfo) : CreateExpanderView(itemInfo);
            nodeView.ExpanderView = new ContentPresenter();
            nodeView.ExpanderView.Content = expanderView;
            var contentView = CreateContentView(itemInfo);
            nodeView.ContentView = new ContentPresenter();
            nodeView.ContentView.Content = contentView;
            nodeView.AddNodeViewGestureRecognizer(itemInfo);
            // ExpanderView is added before ContentView, so it comes first among the node view's
            // children.
            nodeView.Children.Add(nodeView.ExpanderView);
            nodeView.Children.Add(nodeView.ContentView);
        }

        internal virtual void RefreshExpanderAndContentView(TreeViewItemInfoBase itemInfoBase, SfTreeView treeView, Xamarin.Forms.DataTemplate expanderTemplate, Xamarin.Forms.DataTemplate itemTemplate)
        {
            if (!itemInfoBase.NeedToReloadContentView)
            {                
            }
        }

        internal virtual BitmapImage CreateExpanderImage(TreeViewNode treeViewNode)
        {
            if (treeViewNode.HasChildNodes)
            {
                // Picks the image from the node's state: NodeCollapse for a collapsed node,
                // NodeExpand for an expanded one. Leaf nodes get null, which UpdateExpanderView
                // takes to mean the current source stays as it is.
                if (!treeViewNode.IsExpanded)
                    return new BitmapImage(new Uri("ms-appx:///Syncfusion.SfTreeView.XForms.UWP/Resources/NodeCollapse.png", UriKind.RelativeOrAbsolute));
                else
                    return new BitmapImage(new Uri("ms-appx:///Syncfusion.SfTreeView.XForms.UWP/Resources/NodeExpand.png", UriKind.RelativeOrAbsolute));
            }

            return null;
        }

        internal virtual void LayoutTreeViewItem(TreeViewItem treeViewItem)
        {
        }

        #endregion

        /// <summary>
        /// Create an expander view based on the specified node level
        /// </summary>
        protected virtual FrameworkElement CreateExpanderView(TreeViewItemInfoBase itemInfo)
        {
            FrameworkElement view = null;

            // Without an ExpanderTemplate this builds a centred TextBlock that uses a packaged
            // icon font. UpdateExpanderView later sets its glyph and colour.
            if (this.TreeView.ExpanderTemplate == null)
            {
                var radTextBlock = new TextBlock();
                radTextBlock.FontFamily = new FontFamily("ms-appx:///Syncfusion.SfTreeView.XForms.UWP/Resources/Treeview_ExpanderIcon.ttf#TreeViewRTL_FONT");
                radTextBlock.TextAlignment = TextAlignment.Center;
                radTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                radTextBlock.VerticalAlignment = VerticalAlignment.Center;
                view = radTextBlock;
            }
            else
            {
                // The template's root is used as it is. If the root is not a FrameworkElement, the
                // cast gives null, the presenter stays empty and the later updates skip it.
                view = this.TreeView.ExpanderTemplate.LoadContent() as FrameworkElement;
            }

            return view;
        }

        /// <summary>
        /// Create a content view
        /// </summary>
        protected virtual FrameworkElement CreateContentView(TreeViewItemInfoBase itemInfo)
        {
            FrameworkElement view = null;

            if (this.TreeView.ItemTemplate == null)
            {
                var radTextBlock = new TextBlock();

                // The default content is a 16-point TextBlock, and the margin below indents it 5
                // pixels from the left.
                radTextBlock.FontSize = 16;
                radTextBlock.VerticalAlignment = VerticalAlignment.Center;
                radTextBlock.FontFamily = new FontFamily("SegoeUI");
                view = radTextBlock;

                view.Margin = new Windows.UI.Xaml.Thickness(5, 0, 0, 0);
            }
            else
            {
                // If the template root is not a FrameworkElement, this gives null and
                // UpdateContentView then does nothing for it.
                view = this.TreeView.ItemTemplate.LoadContent() as FrameworkElement;
            }

            return view;
        }

        /// <summary>
        /// Update an expander's view for this specified node 
        /// </summary>
        protected virtual void UpdateExpanderView(FrameworkElement view, TreeViewItemInfoBase itemInfo)
        {
            var textBlock = view as TextBlock;
            var imageView = view as Image;

            var expanderPosition = this.TreeView.ExpanderPosition;
            // The element's type picks the update. A TextBlock gets glyph text and ExpanderColor,
            // an Image gets a bitmap, and any other element from an ExpanderTemplate gets the node
            // as DataContext.
            if (textBlock != null)
            {
                if (itemInfo.Node.HasChildNodes)
                {
                    if (itemInfo.TreeView.FlowDirection == FlowDirection.RightToLeft)
                    {
                        // In right-to-left flow the configured side is swapped, so Left is treated
                        // as Right and Right as Left before the collapsed glyph is chosen.
                        expanderPosition = expanderPosition == Syncfusion.XForms.TreeView.ExpanderPosition.Left ? Syncfusion.XForms.TreeView.ExpanderPosition.Right : Syncfusion.XForms.TreeView.ExpanderPosition.Left;
                    }

                    // Expanded nodes use the same glyph on either side; only the collapsed glyph
                    // depends on the effective position.
                    if (expanderPosition == Syncfusion.XForms.TreeView.ExpanderPosition.Right)
                    {
                        textBlock.Text = itemInfo.Node.IsExpanded ? "\U0000E700" : "\U0000E708";
                    }
                    else
                    {
                        textBlock.Text = itemInfo.Node.IsExpanded ? "\U0000E700" : "\U0000E704";
                    }
                }
                // The foreground is set even for leaf nodes, whose text is left unchanged.
                textBlock.Foreground = this.TreeView.ExpanderColor;
            }
            else if (imageView != null)
            {
                BitmapImage expanderSource = CreateExpanderImage(itemInfo.Node);
                if (expanderSource != null)
                {
                    // The source is replaced only when there is none yet or when its URI differs,
                    // so a node whose state has not changed keeps the image it has.
                    if (imageView.Source == null)
                        imageView.Source = expanderSource;
                    else if (expanderSource.UriSource != (imageView.Source as BitmapImage).UriSource)
                        imageView.Source = expanderSource;
                }
            }
            else if (view != null && this.TreeView.ExpanderTemplate != null && itemInfo.Node.HasChildNodes)
            {
                // Leaf nodes keep their earlier DataContext; UpdateExpanderVisibility has already
                // collapsed their presenter.
                view.DataContext = itemInfo.Node;
            }
        }

        /// <summary>
        /// Update an view for this specified node 
        /// </summary>
        protected virtual void UpdateContentView(FrameworkElement view, TreeViewItemInfoBase itemInfo)
        {
            var textBlock = view as TextBlock;

            if (textBlock != null)
            {
                // Content is not null here, because UpdateTreeNodeView returns early for null
                // content.
                textBlock.Text = itemInfo.Node.Content.ToString();
                // Selected items do not get the content colour applied.
                if (!itemInfo.IsSelectedItem)
                    textBlock.Foreground = this.TreeView.ContentForegroundColor;
            }
            else if (view != null && itemInfo.TreeView.ItemTemplate != null)
            {
                // A template-built element gets the node as DataContext, so its bindings resolve
                // against the node.
                view.DataContext = itemInfo.Node;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path (false) does nothing; only explicit disposal drops the reference.
            if (!disposing)
                return;

            this.TreeView = null;
        }

        #region Private Method
        private void UpdateTreeNodeView(TreeViewNode treeViewNode, TreeNodeView treeNodeView)
        {
            // A null node or null content leaves the recycled view showing whatever it showed
            // before.
            if (treeViewNode == null || treeViewNode.Content == null)
                return;

            // Visibility is set first; then each presenter's current Content, whatever
            // CreateTreeNodeView placed there, is updated for the node.
            UpdateExpanderVisibility(treeNodeView.ExpanderView, treeNodeView.TreeViewItemInfo.Node.HasChildNodes);
            UpdateExpanderView(treeNodeView.ExpanderView.Content as FrameworkElement, treeNodeView.TreeViewItemInfo);
            UpdateContentView(treeNodeView.ContentView.Content as FrameworkElement, treeNodeView.TreeViewItemInfo);
        }
        #endregion
    }
}
