/*
 * A three-byte pixel laid out in memory as blue, green, then red.
 */
using System.Runtime.InteropServices;

namespace SolneVo.Imaging.Utils
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Rgb8
    {
        public byte B;
        public byte G;
        public byte R;
    }
}
