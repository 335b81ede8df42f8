/*
 * A generic tree node that wraps one item; the constructor gives it an empty observable collection
 * of children.
 */
using System.Collections.ObjectModel;

namespace BrivoTia.Util
{
    public class ItemTreeNode<T>
    {
        public ItemTreeNode(T item)
        {
            Item = item;
            SubItems = new ObservableCollection<ItemTreeNode<T>>();
        }
        public T Item { get; set; }
        public ObservableCollection<ItemTreeNode<T>> SubItems { get; set; }
    }
    
}
