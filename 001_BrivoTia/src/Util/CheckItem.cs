/*
 * A checkable entry with a numeric and a string id, a name, and a nested collection of child
 * entries that starts empty.
 */
using System.Collections.ObjectModel;

namespace BrivoTia.Util
{
    public class CheckItem
    {
        public int Id { get; set; }
        public string IdS { get; set; }

        public string Name { get; set; }

        public bool Checked { get; set; }
        public ObservableCollection<CheckItem> SubItems { get; set; } = new ObservableCollection<CheckItem>();
    }
}
