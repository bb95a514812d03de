using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

public static class CExtension
{
    /// <summary>
    /// Sets the text of the game object with a Text component.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="value">Value.</param>
    public static void SetText(this GameObject obj, string value)
    {
        // Does nothing when the object has no legacy Text component. TextMeshPro text is not
        // handled.
        Text objText = obj.GetComponent<Text>();
        if (objText != null)
        {
            objText.text = value;
        }
    }

    /// <summary>
    /// Sets the text.
    /// </summary>
    /// <param name="objText">Object text.</param>
    /// <param name="value">Value.</param>
    public static void SetText(this Text objText, string value)
    {
        objText.text = value;
    }

	/// <summary>
    /// Sets the time with prefix of the text.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="preFix">Pre fix.</param>
    /// <param name="time">Time.</param>
    public static void SetTimeText(this Text text, string preFix, int time)
    {
        // Only the minutes and seconds components are shown, so hours are dropped. E.g. 3725
        // seconds shows "02:05".
        TimeSpan t = TimeSpan.FromSeconds(time);
        text.text = preFix + string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
    }
}
