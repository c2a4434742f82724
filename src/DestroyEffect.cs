using UnityEngine;

public class DestroyEffect : MonoBehaviour {

    public float time;

	// Use this for initialization
	void Start () {
        // Destroys the object time seconds after Start; a time of 0 removes it at the end of the
        // frame.
        Destroy(gameObject, time);
	}
}
