/*
 * Describes one persisted field: its name, its type, its length and whether it must be non-null.
 */
using System;

namespace BrivoTia.Persist
{
    public class PersistFieldInfo
    {
        public PersistFieldInfo ()
        {
        }

        public string Name { get; set; }
        public Type Tipo { get; set; }
        public int Length { get; set; }
        public bool NotNull { get; set; }
    }
}
