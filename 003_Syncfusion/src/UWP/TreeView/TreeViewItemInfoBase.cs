using Syncfusion.UWP.TreeView.Control;
using Syncfusion.XForms.TreeView;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using System;
using Syncfusion.UWP.TreeView;
using Windows.UI.Xaml.Automation;
using Syncfusion.TreeView.Mapping;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.UWP.TreeView
{
    /// <summary>
    /// Provides a base for all the properties attached to the item.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class TreeViewItemInfoBase : ITreeItemView, IDisposable
    {
        #region Fields

        /// <summary>
        /// Backing fields let the setters compare old and new values before repainting.
        /// </summary>
        private bool isSelecteditem;
        private int itemIndex;
        private bool isCurrentItem;

        #endregion

        #region Properties

        /// <summary>
        /// Public properties used for base view using Nodes
        /// </summary>
        /// <value>Specifies the boolean value as true while the TreeViewNode as selected; otherwise false.</value>
        public bool IsSelectedItem
        {
            get
            {
                return isSelecteditem;
            }

            // Repaints only on a real change, so setting the same value again leaves the border
            // untouched.
            internal set
            {
                if (value == isSelecteditem)
                    return;
                isSelecteditem = value;
                InvalidateSelectedItemView();
            }
        }

        /// <summary>
        /// Public properties used for base view using Nodes
        /// </summary>
        /// <value>Specifies the boolean value as true while the TreeViewNode as currentItem; otherwise false.</value>
        public bool IsCurrentItem
        {
            get
            {
                return isCurrentItem;
            }

            internal set
            {
                // As with selection, the focus border is redrawn only when the value changes.
                if (value == isCurrentItem)
                    return;
                isCurrentItem = value;
                InvalidateCurrentItem();
            }
        }

        /// <summary>
        /// Gets or sets the node of the item which will be available in item template.
        /// </summary>
        public TreeViewNode Node { get; internal set; }

        /// <summary>
        /// Hold the TreeViewNode attached with tree view.
        /// </summary>
        public SfTreeView TreeView { get; internal set; }

        /// <summary>
        /// Hold the TreeViewItem original. 
        /// </summary>
        public TreeViewItem Element { get; internal set; }

        #endregion
        
        #region Internal Properties

        internal bool NeedToReloadNodeView { get; set; }

        internal bool NeedToReloadExpanderView { get; set; }

        internal bool NeedToReloadContentView { get; set; }

        internal TreeNodeView ViewHolder { get; set; }

        internal int ViewType { get; set; }

        internal bool IsDirty { get; set; }

        internal bool IsEnsured { get; set; }

        internal ItemType ItemType { get; set; }

        /// <summary>
        /// Gets and set the valid index.
        /// </summary>
        internal int ItemIndex
        {
            get { return itemIndex; }
            // Changing the index runs UpdateAutomation, which dereferences
            // TreeNodeView.ExpanderView, so TreeNodeView must be set before the index changes.
            set
            {
                if (value == itemIndex)
                    return;
                itemIndex = value;
                UpdateAutomation();
            }
        }

        internal TreeNodeView TreeNodeView { get; set; }

        internal AnimationType AnimationType { get; set; }
        #endregion

        #region Dispose

        /// <summary>
        /// Dispose all the internal variables used in this class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Layout calculations for current item.
        /// </summary>
        public virtual double CalculateHeight()
        {
            // Row height comes from the shared auto-fit helper, based on this item and its tree
            // view.
            return CodeSharingHelper.GetAutoFitRowHeight(this, TreeView);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// To update name for auto mation user.
        /// </summary>
        internal void UpdateAutomation()
        {
            var itemView = TreeNodeView.ExpanderView.Content as ContentControl;
        }

        /// <summary>
        /// Invalidates the selection view for current item.
        /// </summary>
        internal void InvalidateSelectedItemView()
        {
            // Without a TreeNodeView the flag is still stored but nothing is painted. Calling this
            // again after a view is attached applies it.
            if (TreeNodeView == null)
                return;

            // Deselected rows get a transparent brush rather than null, which keeps the border
            // hit-testable.
            var backgroundBrush = IsSelectedItem ? TreeView.SelectionBackgroundColor : new SolidColorBrush(Colors.Transparent);
            var borderView = Element.GetBorderItem();
            if (borderView != null)
            {
                borderView.Background = backgroundBrush;
            }

            // Text colour follows selection only when the tree has no ItemsSource. Otherwise only
            // the background changes.
            if (TreeView.ItemsSource == null)
                TreeNodeView.UpdateTextColor(IsSelectedItem);
        }

        /// <summary>
        /// For focus border support for current item.
        /// </summary>
        internal void InvalidateCurrentItem()
        {
            // Unlike the selection path, this path has no TreeNodeView guard and relies on Element
            // being set.
            var focusBorderBrush = IsCurrentItem ? TreeView.FocusBorderColor : new SolidColorBrush(Colors.Transparent);
            // Zero thickness removes the focus border and the space it took inside the row.
            var borderThickness = IsCurrentItem ? TreeView.FocusBorderThickness : new Thickness(0);
            var borderView = Element.GetBorderItem();
            if (borderView != null)
            {
                borderView.BorderBrush = focusBorderBrush;
                borderView.BorderThickness = borderThickness;
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Dispose all the internal variables used in this class.
        /// </summary>
        /// <param name="isDisposing">isDisposing parameter to dispose all the object used in view.</param>
        protected virtual void Dispose(bool isDisposing)
        { 
            // Views are released only on the disposing path, and nothing happens from a finalizer.
            // Element is disposed last, after the node and tree references are dropped.
            if (isDisposing)
            {
                // Each reference is cleared after disposal, so a repeated Dispose call skips it.
                if (ViewHolder != null)
                {
                    ViewHolder.Dispose();
                    ViewHolder = null;
                }

                if (TreeNodeView != null)
                {
                    TreeNodeView.Dispose();
                    TreeNodeView = null;
                }

                Node = null;
                TreeView = null;

                if (Element != null)
                {
                    Element.Dispose();
                    Element = null;
                }
            }
        }
        #endregion
    }
}
