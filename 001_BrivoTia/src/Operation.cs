using BrivoTia.Models;

namespace BrivoTia
{
    /// <summary>
    /// One step of a transaction, kept so that it can be undone.
    /// </summary>
    public class Operation
    {
        public string Id { get; set; }
        public string Comando { get; set; }
        public Item Item { get; set; }
        public Item PrevItem { get; set; }
        public IRollbackItem ModelView { get; set; }
        public bool IsCompleted { get; set; }
    }
}
