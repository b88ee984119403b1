/*
 * A pair of integer offsets, U and V, usable only inside its assembly.
 */
namespace SolneVo.Imaging.ContentAware
{
    struct Offset
    {
        internal int U;
        internal int V;
    }
}
