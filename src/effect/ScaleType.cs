/*
 * Two scale kinds, Normal and Time, implicitly numbered 0 and 1.
 */
using UnityEngine;

namespace effect
{
    public enum ScaleType
    {
        Normal,
        Time,
    }
}
