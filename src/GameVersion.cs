/*
 * Holds fixed version strings for the Android, iOS and WP builds.
 */
using UnityEngine;
public class GameVersion
{
    public const string ANDROID = "1.0.0";
    public const string IOS = "1.0";
    public const string WP = "1.0.0.0";
}
