using UnityEngine;

[SLua.CustomLuaClass]
public class Plane : MonoBehaviour {
    public float speed;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Moves left at speed units per second and is never destroyed here.
        transform.localPosition += Vector3.left * speed * Time.deltaTime;
    }
}
