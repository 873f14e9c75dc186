/*
 * Declares an empty interface; implementing it adds no members.
 */
namespace sluaAux.proto
{
    public interface IFieldValue
    {
    }
}
