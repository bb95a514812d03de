/*
 * Sets the background image once at start from the current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundChanger : MonoBehaviour {

    public Image image;
    public Sprite[] sprites;

    public int[] levelIndexes;
    // Use this for initialization
    void Start () {
        int level = LevelController.CurrentLevel;

        image.sprite = sprites[GetLevelIndex(level)];
    }

    int GetLevelIndex(int level)
    {
        // Scans from the end for the last threshold reached, so thresholds {1, 21, 41} give level
        // 30 index 1.
        for (int i = levelIndexes.Length - 1; i >= 0; i-- )
        {
            if (level >= levelIndexes[i])
            {
                return i;
            }
        }
        return 0;
    }
}
