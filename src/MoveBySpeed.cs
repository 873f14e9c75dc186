/*
 * Slides the object along direction in local space at speed units per second, starting from
 * startPos. When lengthToRestar is non-zero, the object jumps back to startPos after covering that
 * length and carries the overshoot into the new run. SetSpeedSmoothly ramps the speed linearly to
 * a new value, and SetPause stops movement without changing the speed.
 */
using UnityEngine;
using SLua;

[CustomLuaClass]
public class MoveBySpeed : MonoBehaviour
{
    public Vector3 direction = Vector3.right;
    public float speed = 0.0f;
    public Vector3 startPos = Vector3.zero;
    public float lengthToRestar = 0.0f;
    private bool isPause = false;

    private float totalMoved = 0.0f;
    private float tmpStep = 0.0f;
    private float changeStep = 0.0f;
    private float finalSpeed = 0.0f;
    private bool bChangeSmoothly = false;

    void Start()
    {
        transform.localPosition = startPos;
    }

    // Update is called once per frame
    void Update()
    {
        // Negative speeds count as zero, and anything under 0.001 is treated as stopped.
        if (isPause || GetSpeed() < 0.001f) {
            return;
        }

        if (bChangeSmoothly) {
            if (finalSpeed > speed) {
                // The clamp lands exactly on finalSpeed, so the equality test below ends the ramp.
                speed = Mathf.Min(finalSpeed, speed + changeStep * Time.deltaTime);
            } else {
                speed = Mathf.Max(finalSpeed, speed + changeStep * Time.deltaTime);
            }
            if (speed == finalSpeed) {
                bChangeSmoothly = false;
            }
        }

        tmpStep = GetSpeed() * Time.deltaTime;
        if (lengthToRestar != 0.0f) {
            totalMoved += tmpStep;
            // Example: length 10, totalMoved 9.8 and a step of 0.5 give 10.3, so totalMoved
            // becomes 0.3 and the object restarts 0.3 along from startPos.
            if (totalMoved > lengthToRestar) {
                totalMoved -= lengthToRestar;
                tmpStep = totalMoved;
                transform.localPosition = startPos;
            }
        }

        // direction is not normalised, so the distance actually moved is the step times its
        // length.
        transform.localPosition += tmpStep * direction;
    }

    public float GetSpeed()
    {
        return speed < 0.0f ? 0.0f : speed;
    }

    public void SetPause(bool bSwitch)
    {
        isPause = bSwitch;
    }

    public void SetSpeed(float newSpeed)
    {
        speed = newSpeed;
    }

    public void SetSpeedSmoothly(float newSpeed, float time)
    {
        bChangeSmoothly = true;
        finalSpeed = newSpeed;
        // Units per second: a speed of 2 moving to 6 over a time of 2 changes by 2 per second;
        // time must be non-zero.
        changeStep = (newSpeed - speed) / time;
    }
}
