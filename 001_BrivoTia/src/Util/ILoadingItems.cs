/*
 * Bindable contract exposing load progress, a title and a command that loads items.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace BrivoTia.Util
{
    public interface ILoadingItems : INotifyPropertyChanged
    {
        double PercentualeLoaded { get; }
        string Title { get; set; }
        Command LoadItemsCommand { get; set; }
    }
}
