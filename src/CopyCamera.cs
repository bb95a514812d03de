/*
 * Each frame, when copySize is set, copies a target camera's orthographic size onto this camera.
 */
using UnityEngine;

public class CopyCamera : MonoBehaviour {

    public Camera target;
    public bool copySize = false;

    Camera cam;
	// Use this for initialization
	void Start () {
        cam = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
	    if( copySize )
        {
            // Without a target, takes the main controller's camera, retrying each frame while it
            // is null.
            if( target == null )
            {
                target = MainController.instance.mainCamera.GetComponent<Camera>();
            }

            if (target != null)
            {
                cam.orthographicSize = target.orthographicSize;
            }
        }
	}
}
