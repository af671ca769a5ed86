/*
 * Five blend modes, Default at 0 through Lighten at 4.
 */
namespace EvtaRel.Data
{
    public enum BlendMode
    {
        Default,
        Additive,
        Multiply,
        Screen,
        Lighten,
    }
}
