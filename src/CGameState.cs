using UnityEngine;
using UnityEngine.UI;

public class CGameState : MonoBehaviour {
    /// <summary>
    /// Fixed at 15 shared slots. Slots never assigned stay null.
    /// </summary>
    public static Sprite[] friendAvatars = new Sprite[15]; //Avatars of friends.
    public static Sprite userAvatar; //Avatar of the profile.
}
