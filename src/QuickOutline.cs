using UnityEngine;

/// <summary>
/// Outline drawn by the renderer around a model, OutlineWidth wide while enabled.
/// </summary>
public class QuickOutline : MonoBehaviour
{
    public float OutlineWidth = 2f;
}
