using SLua;
using UnityEngine;

/// <summary>
/// Puts this object on its target every frame: the target's local position when bLocal, else its world position.
/// </summary>
[CustomLuaClass]
public class FollowMono : MonoBehaviour
{
    public Transform tfTarget;
    public bool bLocal = false;

    void LateUpdate()
    {
        if (tfTarget == null)
        {
            return;
        }
        if (bLocal)
        {
            transform.localPosition = tfTarget.localPosition;
        }
        else
        {
            transform.position = tfTarget.position;
        }
    }
}
