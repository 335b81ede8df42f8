/*
 * Kinds of persistence unit and the change status a unit carries.
 */
namespace BrivoTia.Persist
{
    public enum PersistUnitType { Type1, Type2, Type3 }
    public enum PersistUnitStatus { Unspecified, Unmodified, New, Updated, Deleted };
}
