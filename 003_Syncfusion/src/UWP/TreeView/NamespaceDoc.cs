/*
 * Declares an empty placeholder class in the tree view namespace.
 */
namespace Syncfusion.UWP.TreeView
{
    class NamespaceDoc
    {
    }
}
