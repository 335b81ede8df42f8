// Stand-in for Syncfusion's check box (a paid, licensed control): a button that shows its Text and
// flips IsChecked when pressed.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class ToggleButton : Button
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay);

        public ToggleButton()
        {
            Clicked += (s, e) => IsChecked = IsChecked != true;
        }

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public class SfCheckBox : ToggleButton
    {
    }
}
