/*
 * Flies its own object along a cubic Bezier curve, then reports through onFinish with the end
 * object and the index from SetIndex. Each play method fills the control points V1 to V4 and the
 * duration and sets isPlay. Update then samples GetPoint every frame on a clock that runs faster
 * as the flight goes on. play4 and play2 build one arching middle point from the end-to-end
 * distance; play takes both middle points from the caller.
 */
using SLua;
using UnityEngine;
/// <summary>
/// 金币飞向鱼口表现效果  跳一跳版本
/// </summary>
[CustomLuaClass]
public class GoldFishEffect : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go, GameObject target, int index);

    private GameObject gb;
    private bool isPlay;
    private float playedTime;
    private float totalTime;

    
    public VoidDelegate onFinish;//移动结束回调
    private PathBezier pathBezier;

    GameObject startObject;//起始物体
    GameObject endObject;//结束物体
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
            // The ratio can pass 1 on the last frame; GetPoint clamps it, so the object lands
            // exactly on V4 before onFinish fires.
            Vector3 pos = GetPoint(V1, V2, V3, V4, playedTime / totalTime);
            gb.transform.localPosition = pos;
            if (playedTime >= totalTime)
            {
                isPlay = false;
                playedTime = 0;
                // timeSpeed returns to 1 only here, when a flight finishes.
                timeSpeed = 1;

                if (onFinish != null)
                {
                    onFinish(gb, endObject, _index);
                }
            }
            else
            {
                // The clock gains 0.02 speed each frame, so after one second at 60 frames a second
                // it runs 2.2 times real time.
                playedTime += Time.deltaTime * timeSpeed;
                timeSpeed += 0.02f;
            }

        }
    }
    /// <summary>
    /// 用物体来算
    /// </summary>
    /// <param name="startGb"></param>
    /// <param name="endGb"></param>
    /// <param name="dis"></param>
    /// <param name="speed"></param>
    public void play4(GameObject startGb, GameObject endGb, int dis, float speed)
    {

        this.startObject = startGb;
        this.endObject = endGb;

        // Both ends are taken into the parent's local space and flattened to z 0, because Update
        // writes localPosition.
        Vector3 startPos = this.gameObject.transform.parent.InverseTransformPoint(startGb.transform.position);
        Vector3 endPos = this.gameObject.transform.parent.InverseTransformPoint(endGb.transform.position);

        startPos = new Vector3(startPos.x, startPos.y, 0);
        endPos = new Vector3(endPos.x, endPos.y, 0);

        float dist = Vector3.Distance(startPos, endPos);
        // Duration follows distance: a 300-unit path at speed 600 takes 0.5 s before the clock
        // speed-up.
        totalTime = dist / speed;

        // Only the sign of dis is kept, and the arch height becomes a quarter of the truncated
        // distance: 103.7 becomes 103, and 103 / 4 gives 25, or -25 for a negative dis.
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

        // The middle point sits at the midpoint raised by dis and shifted sideways by |dis| / 2 in
        // integer math (25 gives 12). The shift goes left when the start is higher than the end
        // and right otherwise. V3 repeats V2.
        if (startPos.y > endPos.y)
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 - Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis, 0);
        }
        else
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 + Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis, 0);
        }
        V3 = V2;
        playedTime = 0;
        isPlay = true;
        gb.transform.localPosition = startPos;
    }

    /// <summary>
    /// 带参数到金币飞向鱼口表现效果  需要使用点代替位置
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="param1"></param>
    /// <param name="param2"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public void play(Vector3 startPos, Vector3 endPos, Vector3 param1, Vector3 param2, float time)
    {
        // V2 and V3 take param1 and param2 as given, and V1 and V4 are the parent-local ends; p0
        // to p3 go only into pathBezier.
        startPos = this.gameObject.transform.parent.InverseTransformPoint(startPos);
        endPos = this.gameObject.transform.parent.InverseTransformPoint(endPos);

        Vector3 p0 = transform.TransformPoint(startPos);
        Vector3 p1 = transform.TransformPoint(param1);
        Vector3 p2 = transform.TransformPoint(param2);
        Vector3 p3 = transform.TransformPoint(endPos);

        pathBezier = new PathBezier(p0, p1, p2, p3);
        V1 = startPos;
        V2 = param1;
        V3 = param2;
        V4 = endPos;

        totalTime = time;
        playedTime = 0;
        isPlay = true;
        gb.transform.position = startPos;


    }

    /// <summary>
    /// 第二版用来计算鱼口
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="dis"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public void play2(Vector3 startPos, Vector3 endPos, int dis, float time)
    {
        // Same arch as play4, but the ends arrive as world positions with a fixed duration, and
        // the distance is measured after conversion to parent space.
        startPos = transform.parent.InverseTransformPoint(startPos);
        endPos = transform.parent.InverseTransformPoint(endPos);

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

        if (startPos.y > endPos.y)
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 - Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis, 0);
        }
        else
        {
            V2 = new Vector3((startPos.x + endPos.x) / 2 + Mathf.Abs(dis) / 2, (startPos.y + endPos.y) / 2 + dis, 0);
        }
        V3 = V2;
        totalTime = time;
        playedTime = 0;
        isPlay = true;
        gb.transform.localPosition = startPos;
    }

    /// <summary>
    /// Cubic Bezier in Bernstein form; at t 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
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

    /// <summary>
    /// Passed unchanged to onFinish; stays -1 unless SetIndex is called.
    /// </summary>
    int _index = -1;
    public void SetIndex(int index)
    {
        _index = index;
    }
    
    float timeSpeed = 1f;
}
