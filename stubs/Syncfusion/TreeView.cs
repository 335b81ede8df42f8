// Stand-in for Syncfusion's SfTreeView (a paid, licensed control): a plain Xamarin.Forms view that
// shows the tree built from ItemsSource and ChildPropertyName, one row per node from ItemTemplate,
// and keeps the nodes' check state, CheckedItems and GetCheckedNodes() in step.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.TreeView.Engine
{
    public enum AutoExpandMode { None, RootNodesExpanded, AllNodesExpanded }

    public enum CheckBoxMode { None, Default, Recursive }

    /// <summary>
    /// One node of the tree: its item (Content), its parent and children, and its check state
    /// (null while only some of its children are checked, in recursive mode).
    /// </summary>
    public class TreeViewNode : INotifyPropertyChanged
    {
        private bool? _isChecked = false;

        public object Content { get; internal set; }
        public TreeViewNode ParentNode { get; internal set; }
        public ObservableCollection<TreeViewNode> ChildNodes { get; } = new ObservableCollection<TreeViewNode>();
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
                CheckedChanged?.Invoke(this);
            }
        }

        internal event System.Action<TreeViewNode> CheckedChanged;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

namespace Syncfusion.XForms.TreeView
{
    public enum ItemTemplateContextType { Item, Node }

    public class SfTreeView : ContentView
    {
        /// <summary>
        /// Rows are rebuilt only when the whole ItemsSource is replaced. Items later added to or
        /// removed from an observable source are not shown, unlike SfTreeView, which follows such
        /// collection changes.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView),
            propertyChanged: (b, o, n) => ((SfTreeView)b).Build());

        public static readonly BindableProperty CheckedItemsProperty = BindableProperty.Create(nameof(CheckedItems), typeof(ObservableCollection<object>), typeof(SfTreeView),
            defaultBindingMode: BindingMode.OneWayToSource, propertyChanged: (b, o, n) => ((SfTreeView)b).OnCheckedItemsReplaced((ObservableCollection<object>)o, (ObservableCollection<object>)n));

        private readonly ObservableCollection<TreeViewNode> _nodes = new ObservableCollection<TreeViewNode>();
        private bool _syncing;

        public SfTreeView()
        {
            CheckedItems = new ObservableCollection<object>();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public ObservableCollection<object> CheckedItems { get => (ObservableCollection<object>)GetValue(CheckedItemsProperty); set => SetValue(CheckedItemsProperty, value); }
        /// <summary>
        /// This value is stored but never read, so every node's row is always shown. SfTreeView
        /// uses it to decide which nodes start expanded, and it lets rows be collapsed.
        /// </summary>
        public AutoExpandMode AutoExpandMode { get; set; }
        public ItemTemplateContextType ItemTemplateContextType { get; set; }
        public CheckBoxMode CheckBoxMode { get; set; }
        public string ChildPropertyName { get; set; }

        private DataTemplate _itemTemplate;
        /// <summary>
        /// This is a plain property rather than a bindable one, so it cannot be bound or styled as
        /// it can on SfTreeView. Setting it rebuilds every row.
        /// </summary>
        public DataTemplate ItemTemplate { get => _itemTemplate; set { _itemTemplate = value; Build(); } }

        /// <summary>
        /// The nodes whose box is checked (not those only partly checked).
        /// </summary>
        public ObservableCollection<TreeViewNode> GetCheckedNodes() => new ObservableCollection<TreeViewNode>(_nodes.Where(n => n.IsChecked == true));

        private void Build()
        {
            _nodes.Clear();
            var rows = new StackLayout { Spacing = 0 };
            if (ItemsSource != null)
                foreach (var item in ItemsSource)
                    Add(item, null, rows);
            Content = rows;
            Sync();
        }

        private void Add(object item, TreeViewNode parent, StackLayout rows)
        {
            var node = new TreeViewNode { Content = item, ParentNode = parent };
            parent?.ChildNodes.Add(node);
            _nodes.Add(node);
            node.CheckedChanged += OnNodeChecked;
            if (ItemTemplate != null)
            {
                var content = ItemTemplate.CreateContent();
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = ItemTemplateContextType == ItemTemplateContextType.Node ? node : item;
                rows.Children.Add(new ContentView { Padding = new Thickness(20 * node.Level, 0, 0, 0), Content = view });
            }
            var children = string.IsNullOrEmpty(ChildPropertyName) ? null : item?.GetType().GetProperty(ChildPropertyName)?.GetValue(item) as IEnumerable;
            if (children != null)
                foreach (var child in children)
                    Add(child, node, rows);
        }

        private void OnNodeChecked(TreeViewNode node)
        {
            if (_syncing)
                return;
            _syncing = true;
            if (CheckBoxMode == CheckBoxMode.Recursive && node.IsChecked.HasValue)
            {
                SetDown(node, node.IsChecked.Value);
                for (var p = node.ParentNode; p != null; p = p.ParentNode)
                    p.IsChecked = p.ChildNodes.All(c => c.IsChecked == true) ? true : p.ChildNodes.All(c => c.IsChecked == false) ? false : (bool?)null;
            }
            foreach (var n in _nodes)
            {
                if (n.IsChecked == true && !CheckedItems.Contains(n.Content))
                    CheckedItems.Add(n.Content);
                else if (n.IsChecked != true && CheckedItems.Contains(n.Content))
                    CheckedItems.Remove(n.Content);
            }
            _syncing = false;
        }

        private static void SetDown(TreeViewNode node, bool value)
        {
            foreach (var c in node.ChildNodes)
            {
                c.IsChecked = value;
                SetDown(c, value);
            }
        }

        private void OnCheckedItemsReplaced(ObservableCollection<object> oldItems, ObservableCollection<object> newItems)
        {
            if (oldItems != null)
                oldItems.CollectionChanged -= OnCheckedItemsChanged;
            if (newItems != null)
                newItems.CollectionChanged += OnCheckedItemsChanged;
            Sync();
        }

        private void OnCheckedItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Sync();

        /// <summary>
        /// Checks the nodes of the items in CheckedItems; in recursive mode a parent follows its
        /// children.
        /// </summary>
        private void Sync()
        {
            if (_syncing || CheckedItems == null)
                return;
            _syncing = true;
            foreach (var n in _nodes)
                n.IsChecked = CheckedItems.Contains(n.Content);
            if (CheckBoxMode == CheckBoxMode.Recursive)
                foreach (var n in _nodes.Where(n => n.ChildNodes.Count > 0).OrderByDescending(n => n.Level))
                    n.IsChecked = n.ChildNodes.All(c => c.IsChecked == true) ? true : n.ChildNodes.All(c => c.IsChecked == false) ? n.IsChecked : null;
            _syncing = false;
        }
    }
}
