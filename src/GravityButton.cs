/*
 * Each allowed click flips world 2D gravity between its starting direction and the vertical mirror
 * of it. Start captures origin and applies isNormal at once, so a button set to false in the
 * inspector starts flipped.
 */
using UnityEngine;

public class GravityButton : MonoBehaviour {

    Vector2 origin;
    public bool isNormal = true;

	// Use this for initialization
	void Start () {
        origin = new Vector2(Physics2D.gravity.x, Physics2D.gravity.y);
        UpdateGravity();
	}
	
	public void OnClick()
    {
        if (!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
        {
            return;
        }

        isNormal = !isNormal;
        UpdateGravity();
        AudioManager.Play("GameSounds/Sound/button", SoundType.SFX, 1, null);
    }

    void UpdateGravity()
    {
        // Only y is mirrored. For example, an origin of (0, -9.81) becomes (0, 9.81) when isNormal
        // is false.
        Physics2D.gravity = new Vector2(origin.x, (isNormal ? 1 : -1) * origin.y);
        GetComponent<CButton>().SetActiveSprite(isNormal);
    }
}
