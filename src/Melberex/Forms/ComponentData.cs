/*
 * Gets a GameObject's ComponentData, adding one on first request, so repeated calls return the
 * same component and its Text.
 */
using UnityEngine;

namespace Melberex.Forms
{
    /// <summary>
    /// Data kept on a GameObject.
    /// </summary>
    public class ComponentData : MonoBehaviour
    {
        public string Text = "";

        public static ComponentData Get(GameObject go)
        {
            ComponentData data = go.GetComponent<ComponentData>();
            if (data == null)
            {
                data = go.AddComponent<ComponentData>();
            }
            return data;
        }
    }
}
