/*
 * Moves its own object along a cubic Bezier curve in its parent's local space and fires onFinish
 * with the end object and the index from SetIndex when done. Both play methods take positions
 * already in that space and flatten them to z 0. They build one arching middle control point from
 * the end-to-end distance and start a flight that Update advances on a clock that speeds up by
 * 0.02 each frame.
 */
using SLua;
using UnityEngine;

/// <summary>
/// 带参数到金币飞行表现效果  一个物体
/// </summary>
[CustomLuaClass]
public class GoldFlyEffect : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go,GameObject target,int index);

    private GameObject gb;
    private bool isPlay;
    private float playedTime;
    private float totalTime;
    public VoidDelegate onFinish;
    private PathBezier pathBezier;

    GameObject startObject;
    GameObject endObject;
    Vector3 V1, V2, V3, V4;

    void Awake()
    {
        gb = transform.gameObject;
    }

    void Start()
    {
        gb = transform.gameObject;
    }

    void Update()
    {
        if (isPlay)
        {
            // Sampling before the end check means the last frame draws the clamped t of 1, landing
            // on V4.
            Vector3 pos = GetPoint(V1, V2, V3, V4, playedTime / totalTime);
            gb.transform.localPosition = pos;
            if (playedTime >= totalTime)
            {
                isPlay = false;
                playedTime = 0;
                timeSpeed = 1;

                if (onFinish != null)
                {
                    onFinish(gb, endObject, _index);
                }
            }
            else
            {
                playedTime += Time.deltaTime * timeSpeed;
                timeSpeed+=0.02f;
            }
        }
    }

    /// <summary>
    /// 第二版用新的数据加入计算
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="dis"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public void play(Vector3 startPos, Vector3 endPos, int dis, float time)
    {
        // Only the sign of dis survives: it becomes plus or minus a quarter of the truncated
        // distance, measured before z is dropped.
        if (dis > 0)
            dis = (int)Vector3.Distance(startPos, endPos) / 4;
        else if (dis < 0)
            dis = -(int)Vector3.Distance(startPos, endPos) / 4;
        else
            dis = 0;

        startPos = new Vector3(startPos.x, startPos.y, 0);
        endPos = new Vector3(endPos.x, endPos.y, 0);


        V1 = startPos;
        V4 = endPos;

        // For a distance of 90 and a positive dis, dis is 22, so the point sits 22 / 3 = 7 above
        // the midpoint and shifts 22 / 7 = 3 left when the start is higher, right otherwise. A
        // negative dis flips the sideways shift but still lifts the point.
        if (startPos.y > endPos.y)
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 - dis / 7, (startPos.y + endPos.y) / 2 + Mathf.Abs(dis) / 3, 0);
        }
        else
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 + dis / 7, (startPos.y + endPos.y) / 2 + Mathf.Abs(dis) / 3, 0);
        }
        V3 = V2;


        totalTime = time;
        playedTime = 0;
        isPlay = true;
        gb.transform.localPosition = startPos;
    }

    /// <summary>
    /// 第二版用新的数据加入计算
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="dis"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public void play2(Vector3 startPos, Vector3 endPos, int dis, float time)
    {
        if (dis > 0)
            dis = (int)Vector3.Distance(startPos, endPos) / 4;
        else if (dis < 0)
            dis = -(int)Vector3.Distance(startPos, endPos) / 4;
        else
            dis = 0;

        startPos = new Vector3(startPos.x, startPos.y, 0);
        endPos = new Vector3(endPos.x, endPos.y, 0);


        V1 = startPos;
        V4 = endPos;

        // Here the sideways shift is |dis| / 2 and the height is dis * 2, so a distance of 90
        // gives a shift of 11 and a lift of 44, or a drop of 44 for a negative dis.
        if (startPos.y > endPos.y)
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 - Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis * 2, 0);
        }
        else
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 + Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis * 2, 0);
        }
        V3 = V2;

        totalTime = time;
        playedTime = 0;
        isPlay = true;
        gb.transform.localPosition = startPos;
    }

    /// <summary>
    /// Standard cubic Bezier weights; clamping t to 0..1 keeps any clock overshoot on the end
    /// point.
    /// </summary>
    public Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return
            oneMinusT * oneMinusT * oneMinusT * p0 +
            3f * oneMinusT * oneMinusT * t * p1 +
            3f * oneMinusT * t * t * p2 +
            t * t * t * p3;
    }

    int _index = -1;
    public void SetIndex(int index)
    {
        _index = index;
    }

    float timeSpeed = 1f;
}
