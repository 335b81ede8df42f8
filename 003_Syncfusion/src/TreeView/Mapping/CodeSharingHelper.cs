/*
 * Converts Xamarin.Forms values (templates, colors, thickness) into UWP equivalents and measures
 * the height that tree node content needs. A Forms-rendered content view is measured through its
 * Forms element. A plain TextBlock is measured by copying its text and font onto a shared static
 * TextBlock, hosted briefly in a shared Border. Both measures use the tree's width minus the space
 * reserved for indentation and the expander. The static label and parentBorder are created on
 * first use and reused by every later call.
 */
using Syncfusion.TreeView.Engine;
using Syncfusion.UWP.TreeView;
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.UWP;
using XAMLColor = Windows.UI.Color;
using XAMLFontWeight = Windows.UI.Text.FontWeight;

namespace Syncfusion.TreeView.Mapping
{
    #region Internal Class

    [Preserve(AllMembers = true)]
    internal static class RendererHelper
    {
        /// <summary>
        /// A new instance is created from the template on each call. A ViewCell root is unwrapped
        /// to its View; any other root is cast to View, so a template whose content is neither a
        /// ViewCell nor a View throws InvalidCastException.
        /// </summary>
        internal static View GetViewFromTemplate(this Xamarin.Forms.DataTemplate template)
        {
            var content = template.CreateContent();

            if (content is ViewCell)
            {
                return (content as ViewCell).View;
            }

            return (View)content;
        }
    }

    [Preserve(AllMembers = true)]
    internal static class ViewExtension
    {
        /// <summary>
        /// Returns null for a null view. Otherwise the conversion goes to the shared core utility,
        /// with the Forms tree view as parent and the given binding context.
        /// </summary>
        internal static Windows.UI.Xaml.FrameworkElement ConvertFormsToNativeView(
            Syncfusion.XForms.TreeView.SfTreeView formstreeview,
            Xamarin.Forms.View view,
            double width,
            double height,
            Windows.UI.Xaml.FrameworkElement nativeView,
            object bindingContext
        )
        {
            if (view == null)
            {
                return null;
            }

            var convertedView =
                Syncfusion.XForms.UWP.Core.Utils.GetNativeView(
                    view,
                    formstreeview,
                    bindingContext,
                    false
                );
            return convertedView;
        }
    }

    [Preserve(AllMembers = true)]
    internal static class CodeSharingHelper
    {
        /// <summary>
        /// Measuring TextBlock, created lazily and reused across calls; being static, it is shared
        /// by every tree view in the process.
        /// </summary>
        internal static TextBlock label;

        /// <summary>
        /// Border that hosts label only while it is being measured.
        /// </summary>
        internal static Border parentBorder;

        internal static Windows.UI.Xaml.Media.Brush GetNativePlatformColor(this Xamarin.Forms.Color color)
        {
            // Forms channels are doubles from 0 to 1; each is scaled to 0–255 and truncated by the
            // byte cast, e.g. 0.5 * 255 = 127.5 becomes 127.
            return new Windows.UI.Xaml.Media.SolidColorBrush(XAMLColor.FromArgb((byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255)));
        }

        internal static Windows.UI.Xaml.Thickness GetNativePlatformThickness(this Xamarin.Forms.Thickness thickness)
        {
            return new Windows.UI.Xaml.Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
        }

        /// <summary>
        /// Only acts when the object is an IVisualElementRenderer with an Element; anything else,
        /// including null, is ignored. The element is laid out at the origin with the given size.
        /// </summary>
        internal static void UpdateTemplateLayout(object elementRenderer, double width, double height)
        {
            var renderer = elementRenderer as IVisualElementRenderer;
            if (renderer != null)
            {
                //Since arrange and measure are deffered, we need to call layout again.
                if (renderer.Element != null)
                    renderer.Element.Layout(new Rectangle(0, 0, width, height));
            }
        }

        /// <summary>
        /// Returns 0 when the node view, its content view or the native tree view is missing, or
        /// when a renderer has no Element. For example, a tree 300 wide, a node at level 2,
        /// indentation 40 and expander width 40 reserve 2*40+40 = 120, leaving 180 as the measuring
        /// width with unbounded height.
        /// </summary>
        internal static double GetAutoFitRowHeight(TreeViewItemInfoBase itemInfo, SfTreeView treeView)
        {
            double height = 0;
            if (itemInfo.TreeNodeView == null || itemInfo.TreeNodeView.ContentView == null || itemInfo.TreeView == null)
                return height;

            Syncfusion.UWP.TreeView.SfTreeView sfTreeView = itemInfo.TreeView;
            double fieldWidth = ((VisualElement)(sfTreeView.FormsTreeView)).Bounds.Width;
            var availableWidth = (itemInfo.Node.Level * sfTreeView.Indentation) + sfTreeView.ExpanderWidth;

            if (itemInfo.TreeNodeView.ContentView.Content is IVisualElementRenderer)
            {
                var contentView = itemInfo.TreeNodeView.ContentView.Content as IVisualElementRenderer;
                if (contentView.Element == null)
                    return height;
                // Only this branch rounds the tree width before subtracting the reserved space.
                var width = (Math.Round(fieldWidth) - availableWidth);
                var constraints = new Xamarin.Forms.Size(width, double.PositiveInfinity);
                height = contentView.Element.Measure(constraints.Width, constraints.Height, MeasureFlags.IncludeMargins).Request.Height;
            }
            else
            {
                var nativeContentView = itemInfo.TreeNodeView.ContentView.Content;
                // A tree width of 0 or less yields an unbounded width, so the text is measured
                // without a wrapping limit.
                var width = fieldWidth > 0 ? fieldWidth - availableWidth : double.PositiveInfinity;
                height = CalculateNativeViewHeight(nativeContentView, width, treeView);
            }

            return height;
        }

        /// <summary>
        /// Expects nativeView to be a TextBlock; its text, font size and font family are copied
        /// onto the shared label with wrapping on, so the measured height includes every wrapped
        /// line.
        /// </summary>
        private static double CalculateNativeViewHeight(object nativeView, double contentWidth, Syncfusion.UWP.TreeView.SfTreeView treeView)
        {
            var textBlock = nativeView as TextBlock;
            if (label == null)
            {
                label = new TextBlock();
            }

            if (parentBorder == null)
            {
                parentBorder = new Border();
            }

            label.Text = textBlock.Text;
            label.TextWrapping = TextWrapping.Wrap;
            label.FontSize = textBlock.FontSize;
            // A new FontFamily is built from the source name rather than assigning the original
            // instance to the shared label.
            label.FontFamily = new FontFamily(textBlock.FontFamily.Source);

            parentBorder.Child = label;
            parentBorder.Measure(new Windows.Foundation.Size(contentWidth, double.PositiveInfinity));
            double textHeight = parentBorder.DesiredSize.Height;
            // The label is detached after measuring, because a UWP element can have only one
            // parent, and the next call attaches it again.
            parentBorder.Child = null;
            return textHeight;
        }
    }
    #endregion    

}
