/*
 * Value-type record of an animation event, copied whole on assignment.
 */
using UnityEngine;

namespace player
{
    public struct ModelAnimationEventData
    {
        public int idAnimation;
        public float fTime;
        public string strEventName;
    }
}
