/*
 * Hosts the UWP SfTreeView as the platform renderer for the Xamarin.Forms SfTreeView. When an
 * element is attached, TreeViewRenderer builds a native tree that points back to the Forms tree,
 * copies the Forms settings onto it and installs a FormsTreeViewAdapter. It then stores the native
 * tree on the element and, after that, forwards each property change by name. The adapter turns
 * Forms data templates into native expander and content views, sizes them from the expander width,
 * indentation and node level, and rebinds their context when rows are reused.
 * TreeViewDependencyService lets shared code expand, collapse, scroll, refresh and collect checked
 * nodes through the stored native object.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Collections;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.TreeView.Engine;
using Syncfusion.UWP.TreeView;
using Syncfusion.UWP.TreeView.Control.Helpers;
using Syncfusion.ComponentModel;
using Syncfusion.Data.Extensions;
using Syncfusion.TreeView.Mapping;
using Syncfusion.XForms.TreeView;
using Syncfusion.XForms.TreeView.PlatformConfiguration.WindowsSpecific;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.UWP;
using XFSelectionMode = Syncfusion.XForms.TreeView.SelectionMode;
using XFExpanderPosition = Syncfusion.XForms.TreeView.ExpanderPosition;
using XFCheckBoxMode = Syncfusion.TreeView.Engine.CheckBoxMode;
using XFItemTemplateContextType = Syncfusion.XForms.TreeView.ItemTemplateContextType;
using XFHierarchyPropertyDescriptor = Syncfusion.XForms.TreeView.HierarchyPropertyDescriptor;
using XFTreeViewNode = Syncfusion.TreeView.Engine.TreeViewNode;
using XFNotificationSubscriptionMode = Syncfusion.XForms.TreeView.NotificationSubscriptionMode;
using XFShape = Syncfusion.TreeView.Engine.Shape;
using Syncfusion.Data;
using XFNodeSizeMode = Syncfusion.XForms.TreeView.NodeSizeMode;
using Syncfusion.XForms.UWP.Core;

namespace Syncfusion.XForms.UWP.TreeView
{ 
    #region Internal Classes
    /// <summary>
    /// Each method casts the opaque native object to the UWP tree view. When the cast fails, the
    /// call does nothing, or returns an empty collection for GetCheckedNodes.
    /// </summary>
    [Preserve(AllMembers = true)]
    internal class TreeViewDependencyService : Syncfusion.XForms.TreeView.ITreeViewDependencyService
    {
        public void CollapseNode(object nativetreeview, Syncfusion.TreeView.Engine.TreeViewNode item)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.CollapseNode(item);
        }

        public void CollapseNodes(object nativetreeview, int level)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.CollapseNodes(level);
        }

        public void ExpandNode(object nativetreeview, Syncfusion.TreeView.Engine.TreeViewNode item)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.ExpandNode(item);
        }

        public void ExpandNodes(object nativetreeview, int level)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.ExpandNodes(level);
        }

        public void ExpandAll(object nativetreeview)
        {
             Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            // ExpandAll is forwarded as ExpandNodes with level -1; CollapseAll below mirrors it
            // with CollapseNodes.
            if (treeView != null)
                treeView.ExpandNodes(-1);
        }

        public void CollapseAll(object nativetreeview)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.CollapseNodes(-1);
        }

        public void RefreshView(object nativetreeview, bool canResetNodeView = false)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            // The first argument to RefreshTreeView is always true; only canResetNodeView varies
            // with the caller.
            if (treeView != null)
                treeView.RefreshTreeView(true, canResetNodeView);
        }

        public void BringIntoView(object nativetreeview, Syncfusion.TreeView.Engine.TreeViewNode item, bool disableAnimation, bool canExpand = false, Syncfusion.XForms.TreeView.ScrollToPosition scrollToPosition = Syncfusion.XForms.TreeView.ScrollToPosition.Start)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.BringIntoView(item, disableAnimation, canExpand, scrollToPosition);
        }

        public void BringIntoView(object nativetreeview, object dataObject, bool disableAnimation, bool canExpand = false, Syncfusion.XForms.TreeView.ScrollToPosition scrollToPosition = Syncfusion.XForms.TreeView.ScrollToPosition.Start)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.BringIntoView(dataObject, disableAnimation, canExpand, scrollToPosition);
        }

        public void ResetTreeViewItems(object nativetreeview, object dataObject = null)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;

            if (treeView != null)
                treeView.ResetTreeViewItems(dataObject);
        }

        /// <summary>
        /// Builds a new collection on every call. It is empty when there is no native tree or
        /// CheckBoxMode is None. Roots are visited in order, and each node is added before its
        /// children, so the result is in pre-order. For example, root A checked with children B
        /// unchecked and C checked gives [A, C]. Only nodes whose IsChecked equals true are
        /// collected.
        /// </summary>
        public ObservableCollection<Syncfusion.TreeView.Engine.TreeViewNode> GetCheckedNodes(object nativetreeview)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = nativetreeview as Syncfusion.UWP.TreeView.SfTreeView;
            var checkedNodes = new ObservableCollection<Syncfusion.TreeView.Engine.TreeViewNode>();

            if (treeView == null || treeView.FormsTreeView.CheckBoxMode == Syncfusion.TreeView.Engine.CheckBoxMode.None)
            {
                return checkedNodes;
            }

            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (treeView.Nodes[i].IsChecked == true)
                {
                    checkedNodes.Add(treeView.Nodes[i]);
                }

                // Children are walked whatever the parent's state, so checked descendants of
                // unchecked parents are still found.
                GetCheckedNodes(treeView.Nodes[i], checkedNodes);
            }
            
            return checkedNodes;
        }

        /// <summary>
        /// Depth-first helper that appends to the caller's collection and returns that same
        /// instance. It recurses only into nodes reporting HasChildNodes, one call per tree level.
        /// </summary>
        private ObservableCollection<Syncfusion.TreeView.Engine.TreeViewNode> GetCheckedNodes(Syncfusion.TreeView.Engine.TreeViewNode treeViewNode, ObservableCollection<Syncfusion.TreeView.Engine.TreeViewNode> checkedNodes)
        {
            for (int i = 0; i < treeViewNode.ChildNodes.Count; i++)
            {
                var node = treeViewNode.ChildNodes[i];

                if (node.IsChecked == true)
                {
                    checkedNodes.Add(node);
                }

                if (node.HasChildNodes)
                {
                    this.GetCheckedNodes(node, checkedNodes);
                }
            }

            return checkedNodes;
        }
    }

    [Preserve(AllMembers = true)]
    internal class FormsTreeViewAdapter : Syncfusion.UWP.TreeView.TreeViewAdapter
    {
        public FormsTreeViewAdapter()
        {

        }
        /// <summary>
        /// The template is resolved per node by TreeViewHelper. A null template returns null, so
        /// CreateExpanderView and CreateContentView fall back to the base adapter's default views.
        /// The chosen template is recorded on the node view, and RefreshExpanderAndContentView
        /// compares ContentViewTemplate with the current template to decide whether to rebuild.
        /// </summary>
        internal Windows.UI.Xaml.FrameworkElement CreateNativePlatformView(bool isExpanderView, TreeViewItemInfoBase itemInfo)
        {
            var treeNodeView = itemInfo.TreeNodeView;
            Syncfusion.UWP.TreeView.SfTreeView nativeTreeView = treeNodeView.TreeViewItemInfo.TreeView;
            Syncfusion.XForms.TreeView.SfTreeView formsTreeView = nativeTreeView.FormsTreeView;

            Xamarin.Forms.DataTemplate template = TreeViewHelper.GetDataTemplate(nativeTreeView, itemInfo, isExpanderView);

            if (template == null)
            {
                return null;
            }

            var contentViewSize = nativeTreeView.TreeNodeContainer.ViewPortSize.Width;
            double viewWidth = 0;
            double viewHeight = 0;

            if (isExpanderView)
            {

                treeNodeView.ExpanderTemplate = template;
            }
            else
            {
                treeNodeView.ContentViewTemplate = template;
            }

            //Since, we cannot access the individual templated-view from the parent view in case of code-sharing, we have used the view converted from template.
            var view = RendererHelper.GetViewFromTemplate(template);
            var data = GetViewBindingContext(itemInfo);

            // Expander width and item height are truncated to whole numbers before sizing.
            viewWidth = (int)nativeTreeView.ExpanderWidth;
            viewHeight = (int)nativeTreeView.ItemHeight;

            if (isExpanderView)
            {
                return ViewExtension.ConvertFormsToNativeView(formsTreeView, view, viewWidth, viewHeight, nativeTreeView, data);
            }
            else
            {
                // Content width is the viewport width minus the expander width and the node's
                // indentation. For example, viewport 400, expander 40, level 1 and indentation 30
                // give 400 - (40 + 30) = 330. Math.Abs turns a negative remainder into a positive
                // width.
                viewWidth = Math.Abs(contentViewSize - ((int)viewWidth + (treeNodeView.TreeViewItemInfo.Node.Level * nativeTreeView.Indentation)));
                return ViewExtension.ConvertFormsToNativeView(formsTreeView, view, viewWidth, viewHeight, nativeTreeView, data);
            }
        }

        /// <summary>
        /// With an ItemsSource and a context type other than Node, templates bind to the node's
        /// data item. Without an ItemsSource, or with the Node context type, they bind to the
        /// TreeViewNode itself.
        /// </summary>
        internal object GetViewBindingContext(TreeViewItemInfoBase info)
        {
            var formsTreeView = info.TreeView.FormsTreeView;

            if (formsTreeView.ItemsSource != null)
            {
                if (formsTreeView.ItemTemplateContextType != Syncfusion.XForms.TreeView.ItemTemplateContextType.Node)
                    return info.Node.Content;
            }

            return info.Node;
        }

        /// <summary>
        /// Rebuilds only the views flagged for reload, and returns early when the row has no node
        /// view. Each rebuild removes the old presenter, builds a new view inside a new
        /// ContentPresenter, reattaches gesture handling, lays it out and inserts it back at the
        /// same child index, so the order of Children is unchanged. The flag is then cleared.
        /// </summary>
        internal override void RefreshExpanderAndContentView(TreeViewItemInfoBase itemInfoBase, Syncfusion.UWP.TreeView.SfTreeView treeView, Xamarin.Forms.DataTemplate expanderTemplate, Xamarin.Forms.DataTemplate itemTemplate)
        {
            TreeNodeView treeNodeView = itemInfoBase.TreeNodeView;
            if (treeNodeView == null)
                return;


            //When the scales are other than 1x, the expander and content view were misalined.
            double scale = 1;
            var formsTreeView = treeView.FormsTreeView;
            int viewSize = (int)(treeView.ExpanderWidth * scale);
            int viewHeight2 = (int)(treeView.ItemHeight * scale);
            var contentViewSize = treeView.TreeNodeContainer.ViewPortSize.Width;


            if (itemInfoBase.NeedToReloadExpanderView)
            {
                // The index is read before removal so the replacement presenter returns to the
                // same slot.
                var buttonIndex = treeNodeView.Children.IndexOf(treeNodeView.ExpanderView);
                treeNodeView.Children.RemoveAt(buttonIndex);

                var view = CreateExpanderView(itemInfoBase);
                treeNodeView.ExpanderView = new Windows.UI.Xaml.Controls.ContentPresenter();
                treeNodeView.ExpanderView.Content = view;
                treeNodeView.AddExpanderViewGestureRecognizer(itemInfoBase);
                CodeSharingHelper.UpdateTemplateLayout(view, viewSize, viewHeight2);
                treeNodeView.ExpanderView.Arrange(new Windows.Foundation.Rect(0, 0, viewSize, viewHeight2));
                treeNodeView.Children.Insert(buttonIndex, treeNodeView.ExpanderView);
                itemInfoBase.NeedToReloadExpanderView = false;
            }

            // A flagged content view is rebuilt only when the node view's recorded template
            // differs from the template passed in.
            if (itemInfoBase.NeedToReloadContentView && treeNodeView.ContentViewTemplate != itemTemplate)
            {
                // The measure-invalidate handling is unwired before the swap and rewired only
                // after the new presenter is inserted, so the swap runs with it detached.
                treeNodeView.UnWireMeasureInvalidateEvent();
                var buttonIndex = treeNodeView.Children.IndexOf(treeNodeView.ContentView);
                treeNodeView.Children.RemoveAt(buttonIndex);

                // Uses the same width rule as CreateNativePlatformView: viewport width minus
                // expander width and level times indentation, taken as an absolute value.
                double viewWidth = Math.Abs(contentViewSize - (viewSize + (itemInfoBase.Node.Level * (treeView.Indentation * scale))));
                var view = CreateContentView(itemInfoBase);
                treeNodeView.ContentView = new Windows.UI.Xaml.Controls.ContentPresenter();                
                treeNodeView.ContentView.Content = view;                
                treeNodeView.AddContentViewGestureRecognizer();
                CodeSharingHelper.UpdateTemplateLayout(view, viewWidth, viewHeight2);
                // Content is arranged to the right of the expander, starting at x equal to the
                // expander width.
                treeNodeView.ContentView.Arrange(new Windows.Foundation.Rect(viewSize, 0, viewWidth, viewHeight2));

                treeNodeView.Children.Insert(buttonIndex, treeNodeView.ContentView);
                treeNodeView.WireMeasureInvalidateEvent();
                itemInfoBase.NeedToReloadContentView = false;
            }
        }

        /// <summary>
        /// While the node shows its expander animation, a progress indicator replaces any template.
        /// Otherwise the templated view is used, or the base default when no expander template
        /// resolves.
        /// </summary>
        protected override Windows.UI.Xaml.FrameworkElement CreateExpanderView(TreeViewItemInfoBase itemInfo)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = itemInfo.TreeView;
            if (itemInfo.Node.ShowExpanderAnimation)
            {
                return CreateProgressIndicatorView(itemInfo);
            }

            var templateView = CreateNativePlatformView(true, itemInfo);

            if (templateView != null)
            {
                return templateView;
            }
            return base.CreateExpanderView(itemInfo);
        }

        /// <summary>
        /// Uses the templated content view when a template resolves, and otherwise the base
        /// adapter's default content view.
        /// </summary>
        protected override Windows.UI.Xaml.FrameworkElement CreateContentView(TreeViewItemInfoBase itemInfo)
        {
            Syncfusion.UWP.TreeView.SfTreeView treeView = itemInfo.TreeView;

            var templateView = CreateNativePlatformView(false, itemInfo);

            if (templateView != null)
            {
                return templateView;
            }
            return base.CreateContentView(itemInfo);
        }

        protected override void UpdateExpanderView(Windows.UI.Xaml.FrameworkElement view, TreeViewItemInfoBase itemInfo)
        {
            // Every node rebinds a templated expander, so a row recycled for a leaf node does not
            // keep the previous node's context.
            if (itemInfo.TreeView.FormsTreeView.ExpanderTemplate != null)
            {
                // Views that are not Forms renderers, such as the base default expander, are not
                // rebound; only the base update runs for them.
                IVisualElementRenderer viewExpanderButtonRenderer = view as IVisualElementRenderer;
                if (viewExpanderButtonRenderer != null)
                {
                    viewExpanderButtonRenderer.Element.BindingContext = this.GetViewBindingContext(itemInfo);
                }
            }

            base.UpdateExpanderView(view, itemInfo);
        }

        /// <summary>
        /// Like UpdateExpanderView, rebinds a templated content view to the current node's context
        /// before the base update, but only while an ItemTemplate is set.
        /// </summary>
        protected override void UpdateContentView(Windows.UI.Xaml.FrameworkElement view, TreeViewItemInfoBase itemInfo)
        {
            if (itemInfo.TreeView.FormsTreeView.ItemTemplate != null)
            {
                IVisualElementRenderer viewRenderer = view as IVisualElementRenderer;

                if (viewRenderer != null)
                {
                    viewRenderer.Element.BindingContext = this.GetViewBindingContext(itemInfo);
                }
            }

            base.UpdateContentView(view, itemInfo);
        }
    }

    #endregion

    #region TreeViewRenderer
    [Preserve(AllMembers = true)]
    public class TreeViewRenderer : ViewRenderer<Syncfusion.XForms.TreeView.SfTreeView, Syncfusion.UWP.TreeView.SfTreeView>
    {
        public TreeViewRenderer()
        {
        }

        /// <summary>
        /// The back reference to the Forms tree is how the adapter, helpers and dependency service
        /// reach the Forms settings from the native control.
        /// </summary>
        internal static Syncfusion.UWP.TreeView.SfTreeView GetNativeTreeView(Syncfusion.XForms.TreeView.SfTreeView formsTreeView)
        {
            var nativeTreeView = new Syncfusion.UWP.TreeView.SfTreeView();
            nativeTreeView.FormsTreeView = formsTreeView;
            return nativeTreeView;
        }

        /// <summary>
        /// Copies every setting the native tree needs before it is shown. ItemsSource is set first,
        /// and Nodes is copied only when there is no ItemsSource. The selection controller is
        /// flagged as in selection while SelectedItem, CurrentItem and SelectedItems are copied and
        /// RefreshSelection runs, and the flag is cleared afterwards.
        /// </summary>
        internal void UpdateFormsPropertiesToNativeView(ref Syncfusion.UWP.TreeView.SfTreeView nativeTreeView)
        {
            nativeTreeView.ItemHeight = this.Element.ItemHeight;
            nativeTreeView.AutoExpandMode = this.Element.AutoExpandMode;
            nativeTreeView.NodePopulationMode = this.Element.NodePopulationMode;
            nativeTreeView.Indentation = Element.Indentation;
            nativeTreeView.ExpanderWidth = Element.ExpanderWidth;
            nativeTreeView.ChildPropertyName = this.Element.ChildPropertyName;
            nativeTreeView.HierarchyPropertyDescriptors = this.Element.HierarchyPropertyDescriptors;
            nativeTreeView.NotificationSubscriptionMode = this.Element.NotificationSubscriptionMode;
            nativeTreeView.AutomationId = this.Element.AutomationId;
            nativeTreeView.ItemsSource = this.Element.ItemsSource;

            if (this.Element.ItemsSource == null)
                nativeTreeView.Nodes = this.Element.Nodes;

            nativeTreeView.SelectionGesture = this.Element.SelectionGesture;
            nativeTreeView.FullRowSelect = this.Element.FullRowSelect;
            nativeTreeView.SelectionMode = this.Element.SelectionMode;
            if (nativeTreeView.SelectionController != null)
                nativeTreeView.SelectionController.IsInSelection = true;

            nativeTreeView.SelectedItem = this.Element.SelectedItem;
            // CurrentItem is copied unless a selected item exists and equals it. For example,
            // SelectedItem X with CurrentItem X skips the copy, while SelectedItem X with
            // CurrentItem Y copies Y.
            if (nativeTreeView.SelectedItem == null || nativeTreeView.SelectedItem != this.Element.CurrentItem)
                nativeTreeView.CurrentItem = this.Element.CurrentItem;

            // SelectedItems is copied when there is no selected item, no current item, or the
            // Forms collection already holds items.
            if (nativeTreeView.SelectedItem == null || nativeTreeView.CurrentItem == null || this.Element.SelectedItems.Count > 0)
                nativeTreeView.SelectedItems = this.Element.SelectedItems;

            nativeTreeView.RefreshSelection();
            if (nativeTreeView.SelectionController != null)
                nativeTreeView.SelectionController.IsInSelection = false;


            nativeTreeView.SelectionBackgroundColor = this.Element.SelectionBackgroundColor.GetNativePlatformColor();
            nativeTreeView.SelectionForegroundColor = this.Element.SelectionForegroundColor.GetNativePlatformColor();
            nativeTreeView.FocusBorderColor = this.Element.FocusBorderColor.GetNativePlatformColor();
            nativeTreeView.FocusBorderThickness = this.Element.FocusBorderThickness.GetNativePlatformThickness();
            nativeTreeView.HoldGesture = this.Element.OnThisPlatform().HoldGesture();
            nativeTreeView.IsScrollBarVisible = this.Element.IsScrollBarVisible;
            nativeTreeView.IsAnimationEnabled = this.Element.IsAnimationEnabled;
            nativeTreeView.ExpandActionTarget = this.Element.ExpandActionTarget;
            nativeTreeView.ContentForegroundColor = this.Element.ContentForegroundColor.GetNativePlatformColor();
            nativeTreeView.ExpanderColor = this.Element.ExpanderColor.GetNativePlatformColor();
            nativeTreeView.ExpanderPosition = this.Element.ExpanderPosition;
            nativeTreeView.NodeSizeMode = this.Element.NodeSizeMode;
        }

        /// <summary>
        /// Builds the native tree only when a new element arrives; clearing the element only runs
        /// the base handling. Settings are copied before the adapter is assigned and before the
        /// control is set as the native control.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Syncfusion.XForms.TreeView.SfTreeView> e)
        {
            base.OnElementChanged(e);
            
            if (e == null)
            {
                return;
            }
            if (e.NewElement != null)
            {
               Syncfusion.UWP.TreeView.SfTreeView nativeTreeView = TreeViewRenderer.GetNativeTreeView(e.NewElement);

                this.UpdateFormsPropertiesToNativeView(ref nativeTreeView);
                nativeTreeView.Adapter = new FormsTreeViewAdapter();
                this.Element.NativeObject = nativeTreeView; //storing the nativeObject in the element, so that we can access it when needed.
                SetNativeControl(nativeTreeView);
            }
        }

        /// <summary>
        /// Returns early without a native control, an element or event args. It then dispatches on
        /// the property name through two separate if-chains. Most branches copy one value,
        /// converting colors and thickness to UWP types. Template and context-type changes instead
        /// reset cached views and force a layout. Property names not listed are ignored.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null || Element == null || e == null)
            {
                return;
            } 

            if (e.PropertyName == "ItemHeight")
            {
                Control.ItemHeight = this.Element.ItemHeight;
            }
            else if (e.PropertyName == "Indentation")
            {
                Control.Indentation = this.Element.Indentation;
            }
            else if (e.PropertyName == "ExpanderWidth")
            {
                Control.ExpanderWidth = this.Element.ExpanderWidth;
            }
            else if (e.PropertyName == "ChildPropertyName")
            {
                Control.ChildPropertyName = this.Element.ChildPropertyName;
            }
            else if (e.PropertyName == "HierarchyPropertyDescriptors")
            {
                Control.HierarchyPropertyDescriptors = this.Element.HierarchyPropertyDescriptors;
            }
            else if (e.PropertyName == "ItemsSource")
            {
                this.Control.ItemsSource = this.Element.ItemsSource;
            }
            else if (e.PropertyName == "Nodes")
            {
                this.Control.Nodes = this.Element.Nodes;
            }
            else if (e.PropertyName == "ItemTemplate")
            {
                // A new item template invalidates the built content views; they are reset, and the
                // container is forced to lay out again so rows are rebuilt. The forced layout is
                // skipped while TreeNodeContainer is null.
                this.Control.LayoutManager.ResetContentViewItems();

                if (this.Control.TreeNodeContainer != null)
                {
                    Syncfusion.UWP.TreeView.Control.Helpers.TreeViewHelper.InvalidateForceLayout(this.Control.TreeNodeContainer);
                }
            }
            else if (e.PropertyName == "ExpanderTemplate")
            {
                // Same as ItemTemplate, but only the expander views are reset before the forced
                // layout.
                this.Control.LayoutManager.ResetExpanderViewItems();

                if (this.Control.TreeNodeContainer != null)
                {
                    Syncfusion.UWP.TreeView.Control.Helpers.TreeViewHelper.InvalidateForceLayout(this.Control.TreeNodeContainer);
                }
            }
            else if (e.PropertyName == "SelectionGesture")
            {
                Control.SelectionGesture = this.Element.SelectionGesture;
            }
            else if (e.PropertyName == "FullRowSelect")
            {
                this.Control.FullRowSelect = this.Element.FullRowSelect;
            }
            else if (e.PropertyName == "SelectionMode")
            {
                this.Control.SelectionMode = this.Element.SelectionMode;
            }
            else if (e.PropertyName == "NotificationSubscriptionMode")
            {
                this.Control.NotificationSubscriptionMode = this.Element.NotificationSubscriptionMode;
            }
            else if (e.PropertyName == "SelectedItems")
            {
                this.Control.SelectedItems = this.Element.SelectedItems;
            }
            else if (e.PropertyName == "CurrentItem")
            {
                this.Control.CurrentItem = this.Element.CurrentItem;
            }
            else if (e.PropertyName == "SelectedItem")
            {
                this.Control.SelectedItem = this.Element.SelectedItem;
            }
            else if (e.PropertyName == "SelectionBackgroundColor")
            {
                Control.SelectionBackgroundColor = this.Element.SelectionBackgroundColor.GetNativePlatformColor();
            }
            else if (e.PropertyName == "SelectionForegroundColor")
            {
                Control.SelectionForegroundColor = this.Element.SelectionForegroundColor.GetNativePlatformColor();
            }
            else if (e.PropertyName == "FocusBorderColor")
            {
                Control.FocusBorderColor = this.Element.FocusBorderColor.GetNativePlatformColor();
            }
            else if (e.PropertyName == "FocusBorderThickness")
            {
                Control.FocusBorderThickness = this.Element.FocusBorderThickness.GetNativePlatformThickness();
            }

            if (e.PropertyName == XForms.TreeView.PlatformConfiguration.WindowsSpecific.TreeView.HoldGestureProperty.PropertyName)
            {
                this.UpdateWindowsSpecificHoldGesture();
            }
            else if (e.PropertyName == "AutoExpandMode")
            {
                Control.AutoExpandMode = Element.AutoExpandMode;
            }
            else if (e.PropertyName == "NodePopulationMode")
            {
                Control.NodePopulationMode = Element.NodePopulationMode;
            }
            else if (e.PropertyName == "ItemTemplateContextType")
            {
                // Both expander and content bindings depend on the context type through
                // GetViewBindingContext, so all items are reset rather than just one kind of view.
                this.Control.LayoutManager.ResetTreeViewItems();
                if (this.Control.TreeNodeContainer != null)
                {
                    Syncfusion.UWP.TreeView.Control.Helpers.TreeViewHelper.InvalidateForceLayout(this.Control.TreeNodeContainer);
                }
            }
            else if (e.PropertyName == "IsScrollBarVisible")
            {
                Control.IsScrollBarVisible = this.Element.IsScrollBarVisible;
            }
            else if (e.PropertyName == "IsAnimationEnabled")
            {
                this.Control.IsAnimationEnabled = this.Element.IsAnimationEnabled;
            }
            else if (e.PropertyName == "ExpandActionTarget")
            {
                this.Control.ExpandActionTarget = this.Element.ExpandActionTarget;
            }
            else if (e.PropertyName == "ContentForegroundColor")
            {
                Control.ContentForegroundColor = this.Element.ContentForegroundColor.GetNativePlatformColor();
            }
            else if (e.PropertyName == "ExpanderColor")
            {
                Control.ExpanderColor = this.Element.ExpanderColor.GetNativePlatformColor();
            }
            else if (e.PropertyName == "CheckedItems")
            {
                // Applied only once the native View exists, and expects CheckedItems to be an
                // ObservableCollection<object>; the true argument is always passed.
                if (this.Control.View != null)
                {
                    Control.View.SetCheckedItems((ObservableCollection<object>)Element.CheckedItems, true);
                }
            }
            else if (e.PropertyName == "ExpanderPosition")
            {
                this.Control.ExpanderPosition = this.Element.ExpanderPosition;
            }
            else if (e.PropertyName == "NodeSizeMode")
            {
                this.Control.NodeSizeMode = this.Element.NodeSizeMode;
            }
            else if (e.PropertyName == "AutomationId")
            {
                Control.AutomationId = this.Element.AutomationId;
            }
        }

        /// <summary>
        /// The native control is disposed only on the disposing path; when disposing is false the
        /// method returns without calling the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (Control != null)
            {
                Control.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Without a native control, arrange reports the full offered size instead of deferring to
        /// the base renderer.
        /// </summary>
        protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
        {
            if (this.Control == null)
            {
                return finalSize;
            }
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Reads the Windows-specific hold gesture through the platform configuration, as
        /// UpdateFormsPropertiesToNativeView does at startup.
        /// </summary>
        private void UpdateWindowsSpecificHoldGesture()
        {
            Control.HoldGesture = this.Element.OnThisPlatform().HoldGesture();
        }
    }

    internal class MaterialTreeViewRenderer : TreeViewRenderer
    {
        public MaterialTreeViewRenderer()
        {
        }
    }
    #endregion

    /// <summary>
    /// Class SfTreeViewRenderer.
    /// </summary>
    /// <exclude/>
    public static class SfTreeViewRenderer
    {
        /// <summary>
        /// Initialises native treeview renderer.
        /// </summary>
        public static void Init()
        {
            // it was written to avoid the linker behaviour
            var temp = new TreeViewRenderer();
        }

    }

}
