/*
 * Bit flags for six box faces; All combines the six bits.
 */
using System;

namespace _3dPlay
{
    [Flags]
    enum ActiveSides
    {
        North = 1 << 0,
        East = 1 << 1,
        South = 1 << 2,
        West = 1 << 3,
        Up = 1 << 4,
        Down = 1 << 5,
        All = 0x3f
    }
}
