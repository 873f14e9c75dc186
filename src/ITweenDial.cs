/*
 * Spins a dial whenever ItemIndex is assigned: a DOTween sequence waits 0.1 s and then adds a
 * rotation about the local z axis over 9 s, eased by curve.
 */
using UnityEngine;
using DG.Tweening; //DOTween插件的命名空间

public class ITweenDial : MonoBehaviour
{
    private int itemIndex;
    public int ItemIndex
    {
        set
        {
            itemIndex = value;
            StartRotate();
        }
        get
        {
            return itemIndex;
        }
    }
    /// <summary>
    /// 动态曲线
    /// </summary>
    public AnimationCurve curve;
    private void StartRotate()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(0.1f);
        //将整个转盘转 7圈
        Vector3 roteVector3 = new Vector3(0, 0, 60 * (ItemIndex- 1) + 7 * 360 + 1 - transform.localEulerAngles.z);
        mySequence.Append(transform.DORotate(roteVector3, 9, RotateMode.LocalAxisAdd)).SetEase(curve);
        mySequence.Play();
    }
    void AnimationStart(){
        
        Debug.LogError("开始调用");
    }
    void AnimationEnd(){
        
        Debug.LogError("结束调用");

    }
}
