using UnityEngine;

/// <summary>
/// Outline effect drawn by the renderer in OutlineColor.
/// </summary>
public class OutLineEx : MonoBehaviour
{
    public Color OutlineColor = Color.white;
}
