/*
 * Three effect behaviour kinds with explicit values 0, 1 and 2.
 */
using UnityEngine;

namespace effect
{
    // eDefault：常规。eLineTrack：直线轨迹。eParabolaTrack：抛物线轨迹（抛物线轨迹表现比较特殊）
    public enum EEffectBehaviour
    {
        eDefault = 0,
        eLineTrack = 1,
        eParabolaTrack = 2,
    }
}
