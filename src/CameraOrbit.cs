/*
 * Orbits the camera around target while the left mouse button is held. A horizontal drag turns it
 * about the world up axis and a vertical drag tilts it about its own right axis, scaled by frame
 * time and the two speed fields.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour {
	#region PUBLIC_VARS


	public Transform target;
	#endregion

	#region PRIVATE_VARS
	
	private Vector3 lastMousePosition;
	
	#endregion

	#region INSPECTOR_VARS
	
	//Mouse rotation speed parameters
	public float	xRotationSpeed = 1.0f;
	public float	yRotationSpeed = 1.0f;
	#endregion

	#region MONOBEHAVIOUR_METHODS
	
	void Awake () {
		transform.LookAt(target.position, Vector3.up);
	}
	
	void LateUpdate () {
		Vector3 mouseDelta = Vector3.zero;
		
		if(Input.GetMouseButton(0)){

			mouseDelta = Input.mousePosition - lastMousePosition;
			
			transform.RotateAround(target.position, Vector3.up, 			 mouseDelta.x * Time.deltaTime * xRotationSpeed);
			transform.RotateAround(target.position, transform.right, -mouseDelta.y * Time.deltaTime * yRotationSpeed);

        }
		
		// This runs every frame, even with no button pressed, so a new drag is measured from the
		// previous frame and not from where the last drag ended.
		lastMousePosition = Input.mousePosition;	
	}

	#endregion
}
