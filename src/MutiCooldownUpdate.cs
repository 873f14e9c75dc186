/*
 * Shows a countdown to end_time, measured against server time in whole seconds. It is displayed
 * either on a Text component on the same GameObject or one character per entry of textLabel.
 * Update refreshes the display every frame, then pauses and fires OnComplete when time runs out or
 * stop_time is reached. DoAction slides the deadline toward an earlier newEndTime while pulsing
 * and tinting the text, then restores the look and fires OnActionComplete. SetParams stores the
 * values passed back through both callbacks.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

[SLua.CustomLuaClass]
public class MutiCooldownUpdate : UnityEngine.MonoBehaviour {
    public delegate void TimeOverCallback(UnityEngine.GameObject obj, int iParam, string sParam);

    public delegate void ActionOverCallback(UnityEngine.GameObject obj, int iParam, string sParam);

    public TimeOverCallback OnComplete = null;
    public ActionOverCallback OnActionComplete = null;
    public Action OnUpdate = null;
    public UnityEngine.Color color = new UnityEngine.Color(1,1,1);
    public List<Text> textLabel = null;

    /// <summary>
    /// Set in Start when the GameObject has its own Text; when it is null, textLabel is used and
    /// the time strings carry no colons.
    /// </summary>
    private Text label = null;
    public int passTime = 0;
    /// <summary>
    /// Once server time reaches this, counting pauses and OnComplete receives "stop" instead of the
    /// stored string; at its default of 0 this happens on the first frame outside an action.
    /// </summary>
    public int stop_time = 0;
    public int end_time = 0;
    private UnityEngine.Color saveColor;
    private long preTime = 0;
    private int _iParam = 0;
    private string _sParam = "";
    public float scale = 1.2f;

    public bool isPause = false;

    private bool isDoAction = false;
    private float actPassTime = 0;
    private int actEndTime = 0;
    private float actNeedTime = 0;
    public int lastTime = 0;
    public float limitTime = 2.5f;
    public float allTime = 3;

    /// <summary>
    /// Refreshes the text once without firing any callback; at zero it shows all zeros, clears
    /// end_time and pauses.
    /// </summary>
    public void UpdateTimeStr() {
        var currentTime = UtilTools.GetServerTime();
        lastTime = end_time - currentTime;
        if (lastTime <= 0) {
            if (label == null) {
                SetText("000000");
            } else {
                SetText("00:00:00");
            }
            end_time = 0;
            isPause = true;
            return;
        }

        string timeStr = this.timeStr(lastTime);
        SetText(timeStr);
    }

    void Update() {
        if (isPause) {
            return;
        }
        if (textLabel.Count <= 0 && label == null) {
            return;
        }
        // An end_time of 0 means no countdown is running, and expiry sets it back to 0.
        if (end_time == 0) {
            return;
        }

        var currentTime = UtilTools.GetServerTime();
        if (isDoAction) {
            actPassTime += UnityEngine.Time.deltaTime;
            // Gap between the current and target deadlines; it stays fixed during the action
            // because end_time changes only when the action ends.
            int timeDiff = end_time - actEndTime;
            // The action also ends once the count it shows reaches zero (measured over allTime once limitTime has passed).
            if (actPassTime >= actNeedTime || end_time - currentTime - (int)((actPassTime / (actPassTime < limitTime ? actNeedTime : allTime)) * timeDiff) <= 0) {
                end_time = actEndTime;
                isDoAction = false;
                lastTime = end_time - currentTime;
                if (label == null) {
                    for (int i = 0; i < textLabel.Count; i++) {
                        textLabel[i].transform.DOKill(false);
                        textLabel[i].transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                        textLabel[i].color = saveColor;
                    }
                } else {
                    label.transform.DOKill(false);
                    label.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                    label.color = saveColor;
                }

                if (OnActionComplete != null) {
                    OnActionComplete(this.gameObject, _iParam, _sParam);
                }
            } else if (actPassTime < limitTime) {
                // The shown count drops by the elapsed fraction of the gap: with a 600 s gap over
                // 60 s, after 1.5 s it shows 15 s less than the real remaining time.
                lastTime = end_time - currentTime - (int)((actPassTime / actNeedTime) * timeDiff);
            } else {
                // From limitTime on, progress is measured over allTime instead, so a longer action
                // finishes by allTime seconds.
                actNeedTime = allTime;
                lastTime = end_time - currentTime - (int)((actPassTime / allTime) * timeDiff);
            }
        } else {
            lastTime = end_time - currentTime;
        }
        if (lastTime <= 0) {
            if (label == null) {
                SetText("000000");
            } else {
                SetText("00:00:00");
            }
            end_time = 0;
            isPause = true;
            if (OnComplete != null) {
                OnComplete(this.gameObject, _iParam, _sParam);
            }
            return;
        } else {
            string timeStr = this.timeStr(lastTime);
            SetText(timeStr);

            if (this.OnUpdate != null) {
                this.OnUpdate();
            }
        }

        if (isDoAction) {
            return;
        }

        if (currentTime >= stop_time) {
            isPause = true;
            UpdateTimeStr();

            if (OnComplete != null) {
                OnComplete(this.gameObject, _iParam, "stop");
            }
            return;
        }
    }

    private void SetText(string str) {
        if (label == null) {
            for (int i = 0; i < textLabel.Count; i++) {
                // Each label takes one character, so textLabel may hold at most six entries
                // (HHMMSS).
                textLabel[i].text = str.Substring(i, 1);
            }
        } else {
            label.text = str;
        }
    }

    public void DoAction(int newEndTime, float speed) {
        isDoAction = true;
        actPassTime = 0;
        // Duration in seconds: moving the deadline back by 600 s at speed 10 takes 60 s, before
        // Update's switch to allTime.
        actNeedTime = (end_time - newEndTime) / speed;
        actEndTime = newEndTime;
        if (label == null) {
            for (int i = 0; i < textLabel.Count; i++) {
                // Only the last label's colour is kept, and every label is restored to it when the
                // action ends.
                saveColor = textLabel[i].color;
                textLabel[i].transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                textLabel[i].transform.DOScale(scale, .5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
                textLabel[i].color = color;
            }
        } else {
            saveColor = label.color;
            label.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            label.transform.DOScale(scale, .5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
            label.color = color;
        }
    }

    private string timeStr(int lastTime) {
        System.TimeSpan ts = new System.TimeSpan(0, 0, lastTime);
        String timeStr = "";
        // Past 99 hours the hour field is pinned to 99 while minutes and seconds keep their real
        // values, so 100 hours reads 990000.
        if (ts.TotalHours >= 100) {
            if (label == null) {
                timeStr = BetterString.Builder(("99"),
                   string.Format("{0:D2}", ts.Minutes), string.Format("{0:D2}", ts.Seconds));
            } else {
                timeStr = BetterString.Builder(("99"), ":",
                    string.Format("{0:D2}", ts.Minutes), ":", string.Format("{0:D2}", ts.Seconds));
            }
        } else {
            if (label == null) {
                // Uses total hours rather than the day-bounded Hours, so 3725 s gives 010205 and
                // 50 hours gives 50.
                timeStr = BetterString.Builder(string.Format("{0:D2}", (int)System.Math.Floor(ts.TotalHours)),
                    string.Format("{0:D2}", ts.Minutes), string.Format("{0:D2}", ts.Seconds));
            } else {
                timeStr = BetterString.Builder(string.Format("{0:D2}", (int)System.Math.Floor(ts.TotalHours)), ":",
                    string.Format("{0:D2}", ts.Minutes), ":", string.Format("{0:D2}", ts.Seconds));
            }
        }
        return timeStr;
    }

    public void SetParams(int iParam, string sParam) {
        _iParam = iParam;
        _sParam = sParam;
    }

    void Start() {
        label = this.gameObject.GetComponent<Text>();
        
    }
}
