/*
 * Assembly-internal contract that produces an IFieldValue for a given field modifier.
 */
namespace sluaAux.proto
{
    interface IValueFactory
    {
        IFieldValue createValue(EFieldModifier modifier);
    }
}
