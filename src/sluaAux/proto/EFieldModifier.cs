/*
 * Field modifier kinds, with none as the default value 0.
 */
namespace sluaAux.proto
{
    public enum EFieldModifier
    {
        none,
        required,
        optional,
        repeated,
    }
}
