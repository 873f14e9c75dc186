using UnityEngine.UI;

/// <summary>
/// Eight-direction text outline; the renderer draws it with effectColor.
/// </summary>
public class Outline8 : Outline
{
}
