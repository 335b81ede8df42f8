using BrivoTia.Models;

namespace BrivoTia
{
    /// <summary>
    /// Base of the list view models: title, busy flag and a store of its own.
    /// </summary>
    public class BaseViewModel<T> : ObservableObject where T : Item
    {
        public IDataStore<T> DataStore { get; } = new MockDataStore<T>();

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
    }
}
