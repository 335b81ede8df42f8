/*
 * Gives two tree views the same checkbox item layout, differing only in the binding path that
 * supplies each label's text.
 */
using Xamarin.Forms;
using Syncfusion.XForms.TreeView;
using Syncfusion.XForms.Buttons;

namespace BrivoTia.Views
{
    public partial class NewProdottoPage : ContentPage
    {
        SfTreeView SfTreeViewCat;
        SfTreeView SfTreeViewAttrib;

        /// <summary>
        /// Both tree view fields must already be assigned before this runs, since it sets their
        /// templates directly.
        /// </summary>
        private void SetTreeViewItemTemplates()
        {
            SfTreeViewCat.ItemTemplate = new DataTemplate(() => CreateCheckBoxCell("Content.Item.name"));
            SfTreeViewAttrib.ItemTemplate = new DataTemplate(() => CreateCheckBoxCell("Content.Name"));
        }

        private static ViewCell CreateCheckBoxCell(string textPath)
        {
            var checkBox = new SfCheckBox { StyleId = "CheckBox" };
            checkBox.SetBinding(ToggleButton.TextProperty, textPath);
            // Two-way, so ticking a box writes back to the item's IsChecked.
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, "IsChecked", BindingMode.TwoWay);

            var grid = new Grid { Padding = new Thickness(5) };
            grid.Children.Add(checkBox);

            return new ViewCell { View = grid };
        }
    }
}
