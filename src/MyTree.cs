using UnityEngine;

[SLua.CustomLuaClass]
public class MyTree : MonoBehaviour {
    public float endX;
    public float speed;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Moves left at speed units per second.
        transform.localPosition += Vector3.left * speed * Time.deltaTime;
        // Removed once it passes endX in local space.
        if (transform.localPosition.x < endX) {
            Destroy(this.gameObject);
        }
	}

    public float RandomY(float min,float max) {
        return Random.Range(min, max);
    }
}
