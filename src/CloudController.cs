using UnityEngine;

public class CloudController : MonoBehaviour {

    public float Speed;

    private Vector3 _step;

    // Use this for initialization
    void Start () {
        // Moves Speed / 10 units each frame, so drift speed depends on frame rate.
        _step = new Vector3(Speed / 10, 0, 0);
    }
	
	// Update is called once per frame
	void Update ()
	{
	    transform.localPosition += _step;
	    // Past x 15 the cloud jumps back 20 units, to about x -5, and drifts in again.
	    if (transform.localPosition.x > 15f)
	    {
	        transform.localPosition -= new Vector3(20f, 0, 0);
	    }
	}
}
