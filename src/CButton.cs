using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button with two looks: the active sprite (e.g. an unlocked level, normal gravity) and the
/// inactive one, shown on the Image of the same object.
/// </summary>
public class CButton : MonoBehaviour
{
	public Sprite activeSprite;
	public Sprite inactiveSprite;
	public GameObject buttonText;
	public Button button;

	public void SetActiveSprite(bool active)
	{
		GetComponent<Image>().sprite = active ? activeSprite : inactiveSprite;
	}
}
