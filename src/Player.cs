/*
 * Controls a 2D physics body: AddForce gives an upward push, and trigger contacts either count a
 * point through scoreEvent or end the game through gameOverEvent. OnDie freezes the body and
 * disables its box collider, and half a second later DieEffect pushes it upward.
 */
using UnityEngine;
[SLua.CustomLuaClass]
public class Player : MonoBehaviour {
    public int score;
    public bool isDie;
    public Rigidbody2D rb;

    public delegate void GameOverFunc();
    public delegate void ScoreFunc();

    public GameOverFunc gameOverEvent;
    public ScoreFunc scoreEvent;

    // Use this for initialization

    void Awake() {
        rb = GetComponent<Rigidbody2D>();
    }
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnDie() {
        rb.velocity = Vector2.zero;
        rb.gravityScale = 0f;
        this.GetComponent<BoxCollider2D>().enabled = false;
        Invoke("DieEffect", .5f);
    }

    public void DieEffect() {
        AddForce(12);
    }

    public void AddForce(int force) {
        rb.gravityScale = 0.12f;
        // Velocity is cleared first so every push gives the same rise whatever the current fall
        // speed.
        rb.velocity = Vector2.zero;
        rb.AddForce(Vector2.up * force);
    }

    public void SetRbSimulate(bool isSimulate) {
        rb.simulated = isSimulate;
    }

    /// <summary>
    /// Both events are called without a null check, so they must be assigned before any trigger
    /// contact.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "score") {
            score++;
            scoreEvent();
        } else {
            gameOverEvent();
        }

    }
}
