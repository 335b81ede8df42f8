/*
 * An Item that mirrors the loading progress of an ILoadingItems model. When built with show set,
 * it subscribes to the model's PropertyChanged. On each PercentualeLoaded change it copies the
 * fraction into Loading, keeps InProgress true while the value is below 1, picks a status text and
 * raises a change notification for all three. Without show, nothing is subscribed and InProgress
 * starts false.
 */
using BrivoTia.Models;

namespace BrivoTia.Util
{
    public class LoadingItem: Item
    {
        public LoadingItem(ILoadingItems model, bool show=false)
        {
            if (show)
                model.PropertyChanged += model_PropertyChanged;
            else
                InProgress = false;
            _model = model;
        }

        private void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName== "PercentualeLoaded")
            {
                Loading = _model.PercentualeLoaded;
                InProgress = Loading<1;
                if (InProgress)
                    Caricamento = "Caricamento in corso ...";
                else
                    Caricamento = "Caricamento completato";
                OnPropertyChanged("Loading");
                OnPropertyChanged("InProgress");
                OnPropertyChanged("Caricamento");
            }
        }

        public string Caricamento { get; set; }
        public double Loading { get; set; }
        public bool InProgress { get; set; }

        private ILoadingItems _model;
    }
}
