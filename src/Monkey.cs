/*
 * Drives a Rigidbody2D character that hops upward on demand and reports game events through
 * delegates. Touching a trigger tagged ground ends the game, and any other trigger scores.
 * Separate delegates fire on flight, on landing and on leaving contact. OnDie stops the body and
 * disables its collider, then after 0.5 s gives it one last hop, so it rises and falls with no
 * collider.
 */
using SLua;
using UnityEngine;

[CustomLuaClass]
public class Monkey : MonoBehaviour
{

    private Rigidbody2D rb;

    public bool isGame;
    public int score;
    public PlaneFunc planeEvent;

    public delegate void PlaneFunc(float speed);

    public GameOverFunc gameOverEvent;

    public delegate void GameOverFunc();

    public ScoreFunc scoreEvent;

    public delegate void ScoreFunc();

    public ScoreFunc airEvent;

    public delegate void AirFunc();

    public ScoreFunc groundEvent;

    public delegate void GroundFunc();

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 死亡
    /// </summary>
    public void OnDie()
    {
        rb.velocity = Vector2.zero;
        rb.gravityScale = 0;
        GetComponent<BoxCollider2D>().enabled = false;
        Invoke("DieEffect",0.5f);
    }

    public void DieEffect()
    {
        AddForce(0, 8);
    }
    /// <summary>
    /// 飞行
    /// </summary>
    public void AddForce(float forceX, float forceY)
    {
        // Zeroing velocity first makes every hop give the same rise whatever the fall speed, and
        // this restores the 0.12 gravity that OnDie set to 0; forceX only reaches planeEvent.
        rb.gravityScale = 0.12f;
        rb.velocity = Vector2.zero;
        rb.AddForce(Vector2.up * forceY);
        if (planeEvent != null)
        {
            planeEvent(forceX);
        }
    }

    /// <summary>
    /// 碰撞
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "ground")
        {
            if (gameOverEvent != null)
            {
                gameOverEvent();
            }
        }
        else
        {
            // score rises only when a listener is attached.
            if (scoreEvent != null)
            {
                score++;
                scoreEvent();
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (groundEvent != null && isGame)
        {
            groundEvent();
        }
    }

    public bool isGround = true;

    private void OnCollisionStay2D(Collision2D collision)
    {
        isGround = true;
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // Cleared on leaving any collider; the next contact frame in OnCollisionStay2D sets it
        // again.
        isGround = false;
        if (airEvent != null)
        {
            airEvent();
        }
    }
}
