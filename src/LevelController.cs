/*
 * Holds static level progress: star and score totals in encrypted variables, the current and
 * highest unlocked level, and per-level star counts stored from index 0 for level 1.
 */
using UnityEngine;
using TALNETRO;

public class LevelController {

    public static EncryptedGameVariable TotalStars = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    public static EncryptedGameVariable PlatinumStars = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    public static EncryptedGameVariable Score = new EncryptedGameVariable(ENCRYPTTYPE.INT);

    public static int CurrentLevel;
    public static int UnlockLevel;
    public static int[] NumStars;

    public static bool forceLockedPage = false;

    public static bool LevelUnlocked(int level)
    {
        return level <= UnlockLevel;
    }

    public static bool PageUnlocked(int page)
    {
        // Cumulative stars needed per page, so page 2 opens at 112 total stars; a page index above
        // 4 throws.
        int[] pages = { 0, 56, 112, 174, 232 };

        int needed = pages[page];

        return (TotalStars.GetDecryptedInt >= needed);
    }

    public static int StarsNeeded(int page)
    {
        int[] pages = { 0, 56, 112, 174, 232 };

        return pages[page];
    }
    
    public static int GetNumStar(int level)
    {
        return NumStars[level - 1];
    }

    public static void SetNumStar(int level, int value)
    {
        int previous = GetNumStar(level);
        // Keeps the best result, so replaying for fewer stars never lowers the count.
        NumStars[level - 1] = Mathf.Max(previous, value);
    }
}
