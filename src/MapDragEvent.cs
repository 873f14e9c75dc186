/*
 * Lets a UI element be dragged by moving a separate preview object, cellShow, under the pointer,
 * while the element itself stays in place. OnBeginDrag records the offset between the element and
 * the pointer, projected onto the parent rect's plane. OnDrag keeps the preview at pointer plus
 * offset, and OnEndDrag reports the object under the pointer (or its parent) to onEndDrag. A
 * Button click on the element rotates it by 90 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapDragEvent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    RectTransform rt;
    Vector3 offSet;
    public delegate void OnDragDelegate(GameObject startObj);
    public delegate void OnDragEndDelegate(GameObject startObj, GameObject endObj);

    public GameObject cellShow;
    public float setAlpha=1;

    public OnDragDelegate onBeginDrag;
    public OnDragDelegate onDrag;
    public OnDragEndDelegate onEndDrag;
    Button clickBtn;

    public bool bFindParent =true;
    private bool isDraging=false;
    void Start ()
    {
        // Pointer positions are projected onto the parent's plane, so the element needs a
        // RectTransform parent.
        rt = transform.parent as RectTransform;
        clickBtn = GetComponent<Button>();
        if (clickBtn)
        {
            clickBtn.onClick.AddListener(()=>
            {
                // Clicks that arrive while a drag is in progress do not rotate.
                if (isDraging) return;
                var v=transform.localEulerAngles;
                transform.localEulerAngles = new Vector3(v.x, v.y, v.z + 90);
            });
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDraging = true;
        Vector3 screenMoseVec;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out screenMoseVec);
        // Keeping this offset stops the preview from jumping so that its centre sits on the
        // pointer.
        offSet = (this.transform.position - screenMoseVec);

        if (cellShow != null)
        {
            cellShow.SetActive(true);
            // cellShow must carry a CanvasGroup, or this lookup returns null.
            cellShow.GetComponent<CanvasGroup>().alpha = setAlpha;
        }
        if (onBeginDrag != null)
        {
            onBeginDrag(gameObject);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 screenMoseVec;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out screenMoseVec);
        if (cellShow != null)
        {
            cellShow.transform.position = screenMoseVec + offSet;
        }

        if (onDrag != null)
        {
            onDrag(gameObject);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
        GameObject endObj = null;
        if (eventData.pointerCurrentRaycast.gameObject == null)
        {
            endObj = null;
        }
        else if (bFindParent)
        {
            // With bFindParent, the hit object must have a parent, because its parent becomes
            // endObj.
            endObj = eventData.pointerCurrentRaycast.gameObject.transform.parent.gameObject;
        }
        else
        {
            endObj = eventData.pointerCurrentRaycast.gameObject;
        }

        if (onEndDrag != null)
        {
            onEndDrag(gameObject, endObj);
        }
    }
}
