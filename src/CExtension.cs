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

    /// <summary>
    /// Turns the transform about z so its right axis points at the target, plus the offset in
    /// degrees (e.g. 180 faces it with the left side).
    /// </summary>
    public static void LookAt2D(this Transform transform, Transform target, float angleOffset)
    {
        Vector3 direction = target.position - transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle + angleOffset);
    }

    /// <summary>
    /// Sets x and y of the position and keeps z.
    /// </summary>
    public static void SetPosition2D(this Transform transform, Vector3 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }
}
