/*
 * Runs a roulette-style highlight that steps around a ring of registered images, speeding up and
 * then slowing down before stopping on a target slot. Callers register slots with AddTweenAlpha,
 * may set the starting interval and lap count with SetParam, then call StartCircle. Update
 * advances one slot each time the accumulated time passes the current interval. When the step
 * budget runs out, the target slot takes the highlight and OnComplete fires.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SLua;

[CustomLuaClass]
public class FlashLight : MonoBehaviour
{
    public delegate void onCompleteEvent();
    public onCompleteEvent OnComplete;

    public int perCount = 6;
    private List<Image> _spList = new List<Image>();
    private int _startIndex = 1;
    private int _toIndex = 6;
    //总共转几圈
    private int _totalCount = 2;

    private bool _start = false;
    private int _moveCount;
    private float _dur = 0.3f;
    private float _initDur = 0.3f;
    public float scaleValue = 1.1f;


    /// <summary>
    /// Slot currently highlighted, or -1 before the first step; each step resets this slot to scale
    /// 1 and alpha 0 before moving on.
    /// </summary>
    private int _lastIndex = -1;
    private int _nowSelect;

    List<Transform> _trList = new List<Transform>();

    private float _passTime = 0f;
    private int _count = 0;

    private bool _isStop = false;
    private bool isPlaySound;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!_start)
        {
            return;
        }

        _passTime += Time.deltaTime;
        if (_passTime >= _dur)
        {
            // Budget spent: the spin stops, the last stepped slot is hidden, and the target slot
            // is enlarged and shown.
            if (_moveCount == 0)
            {
                _start = false;
                if (_lastIndex < _trList.Count && _lastIndex >= 0)
                {
                    _trList[_lastIndex].localScale = new Vector3(1, 1, 1);
                    _spList[_lastIndex].color = new Color(_spList[_toIndex].color.r, _spList[_toIndex].color.g, _spList[_toIndex].color.b, 0);
                    _lastIndex = _toIndex;
                    _trList[_toIndex].localScale = new Vector3(scaleValue, scaleValue, scaleValue);
                    _spList[_toIndex].color = new Color(_spList[_toIndex].color.r, _spList[_toIndex].color.g, _spList[_toIndex].color.b, 1);
                }
                _passTime = 0f;

                if (OnComplete != null)
                {
                    OnComplete();
                }
                return;
            }
            // Subtracting instead of zeroing keeps the overshoot, so a long frame does not stretch
            // the next interval.
            _passTime -= _dur;

            //播放第_nowSelect个格子的动画
            StartTweenAlpha(_nowSelect);
            _nowSelect++;
            _moveCount--;
            _count++;
            // The interval shrinks by 1.05 per step, floored at 0.05 s, until only two laps of
            // steps remain, then grows by 1.2 per step; with perCount 6 the last 12 steps slow
            // down.
            if (_moveCount >= perCount * 2)
            {
                _dur /= 1.05f;
                if (_dur <= 0.05f)
                {
                    _dur = 0.05f;
                }
            }
            else
            {
                _dur *= 1.2f;
            }

        }



    }

    /// <summary>
    /// 获取循环后的格子索引
    /// </summary>
    /// <param name="index"></param>
    private int GetPlayIndex(int index)
    {
        // Wraps a step count onto a slot index; for perCount 6, 7 gives 1 and -2 gives 4.
        if (index < 0)
        {
            return (index + perCount) % perCount;
        }
        else
        {
            return index % perCount;
        }
    }
    /// <summary>
    /// 开始渐进式闪烁动画
    /// </summary>
    private void StartTweenAlpha(int playIndex)
    {
        playIndex = GetPlayIndex(playIndex);
        if (_lastIndex == -1)
        {
            _lastIndex = playIndex;
        }
        else
        {
            _trList[_lastIndex].localScale = new Vector3(1, 1, 1);
            _spList[_lastIndex].color = new Color(_spList[_toIndex].color.r, _spList[_toIndex].color.g, _spList[_toIndex].color.b, 0);
            _lastIndex = playIndex;
        }

        if (playIndex < _spList.Count)
        {
            float setTime = 0.6f;
            if (playIndex >= 11)
            {
                setTime *= 1.1f;
            }

            _spList[playIndex].color = new Color(_spList[_toIndex].color.r, _spList[_toIndex].color.g, _spList[_toIndex].color.b, 1);
            _trList[playIndex].localScale = new Vector3(scaleValue, scaleValue, scaleValue);
        }
    }
    /// <summary>
    /// 在组件中加入Tween动画
    /// </summary>
    /// <param name="sp"></param>
    /// <param name="go"></param>
    public void AddTweenAlpha(Image sp, GameObject go)
    {
        // Each slot starts hidden; its list position is its slot index in both _spList and
        // _trList.
        sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 0);

        _spList.Add(sp);
        _trList.Add(go.transform);
    }

    public void SetParam(float dur, int total)
    {
        // Takes effect at the next StartCircle, which copies _initDur into _dur.
        _initDur = dur;
        _totalCount = total;
    }
    /// <summary>
    /// 开始转圈
    /// </summary>
    /// <param name="stSel">起始位置</param>
    /// <param name="toSel">停止位置</param>
    /// <param name="flashCount">转的圈数</param>
    public void StartCircle(int stSel, int toSel, int flashCount)
    {
        // For perCount 6, two laps, stSel 1 and toSel 4, the budget is 12 + 3 = 15 steps:
        // positions 1 to 15 are stepped (wrapped, ending on slot 3), then the stop frame shows
        // slot 4.
        _startIndex = stSel;
        _nowSelect = stSel;
        _toIndex = toSel;
        _dur = _initDur;
        _isStop = false;
        _start = true;
        _count = 0;
        //移动_totalCount圈，加上需要移动的位置
        _moveCount = _totalCount * perCount + GetPlayIndex(toSel - stSel);
    }
}
