/*
 * Draws a scrolling list with one button per entry in splineParticleSystems. Pressing a button
 * deactivates and clears every listed particle system, then activates only the chosen one.
 */
using UnityEngine;

public class ParticleSelector : MonoBehaviour {

	#region INSPECTOR_VARS
	public GameObject[] splineParticleSystems;		
	#endregion

	private Vector2 scrollPosition;

	#region MONOBEHAVIOUR_METHODS
				
	void OnGUI() {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		foreach(GameObject fx in splineParticleSystems) {
			if(GUILayout.Button(fx.name)) {
                foreach (GameObject fxs in splineParticleSystems)
                {
                    fxs.SetActive(false);
                    fxs.GetComponent<ParticleSystem>().Clear();
                }
				fx.SetActive(true);
			}			
		}
        GUILayout.EndScrollView();
	}

	#endregion	
}
