/*
 * Home screen: each time it is enabled it reruns Start and spins the light pivot by 0.3 degrees
 * about Y every frame.
 */
using UnityEngine;
using System.Collections;

public class HomeController : BaseController 
{
    public GameObject lightPivot;
	private Coroutine rotateRoutine;
	
    private void OnEnable()
    {
        Start();
		 // Stopping the old routine keeps repeated enables from stacking rotations.
		 if (rotateRoutine != null)
			StopCoroutine(rotateRoutine);
		rotateRoutine = StartCoroutine(RotateLights());
    }

	private IEnumerator RotateLights()
	{
		while(true)
		{
			lightPivot.transform.Rotate(new Vector3(0, 0.3f, 0));
			yield return null;
		}
	}
}
