/*
 * A four-byte pixel laid out in memory as blue, green, red, alpha, with no padding.
 */
using System.Runtime.InteropServices;

namespace SolneVo.Imaging.Utils
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Bgra8
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }
}
