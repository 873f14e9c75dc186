/*
 * Moves a RectTransform's anchoredPosition from startPos toward endPos at speed units per second.
 * Start recomputes direction, which overrides any inspector value.
 */
using UnityEngine;
using UnityEngine.UI;
using SLua;
[CustomLuaClass]
public class MoveCoinBySpeed : MonoBehaviour
{
    public delegate void CallBack(GameObject obj);

    public Vector2 direction = Vector2.right;
    public Vector2 startPos = Vector2.zero;
    public Vector2 endPos = Vector2.one;
    public float speed = 0.0f;
    RectTransform rect ;

    public CallBack callback;

    void Start()
    {
        direction = (endPos - startPos).normalized;
        rect = transform.GetComponent<RectTransform>();
        rect.anchoredPosition = startPos;
    }

    void Update()
    {
        rect.anchoredPosition += direction * speed * Time.deltaTime;

        // Only y is compared, so the callback fires on every frame once y reaches endPos.y, and
        // movement continues; when endPos lies below startPos, it fires from the first frame.
        if (rect.anchoredPosition.y >= endPos.y)
        {
            OnCallBack(this.gameObject);
        }
    }

    public void OnCallBack(GameObject obj)
    {
        if (callback != null)
        {
            callback(obj);
        }
    }
}
