/*
 * Shows and sizes four cover panels that fill any border left around the virtual screen area when
 * the screen's shape differs from it. UpdateCover runs at start and on every UI camera size
 * change, and the subscription is renewed after each scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Cover : MonoBehaviour {

    public RectTransform left;
    public RectTransform right;
    public RectTransform above;
    public RectTransform below;


	// Use this for initialization
	void Start () {
        UpdateCover();
        // Recomputes whenever the screen size changes, e.g. on rotation. Removed first, so a scene
        // load before Start doesn't leave it subscribed twice.
        UICamera.instance.onScreenSizeChanged -= UpdateCover;
        UICamera.instance.onScreenSizeChanged += UpdateCover;
	}

    void OnDestroy()
    {
        UICamera.instance.onScreenSizeChanged -= UpdateCover;
    }

    void OnEnable()
    {
        // The scene-load hook lasts from enable to disable, while the size-change subscription
        // ends only on destroy.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        UICamera.instance.onScreenSizeChanged -= UpdateCover;
        UICamera.instance.onScreenSizeChanged += UpdateCover;
    }

    private void UpdateCover()
    {
        float width = UICamera.instance.GetWidth();
        float height = UICamera.instance.GetHeight();

        float virtualWidth = UICamera.instance.virtualWidth;
        float virtualHeight = UICamera.instance.virtualHeight;

        // Half the virtual width not covered by the camera width times 200: virtual width 1000 and
        // width 4 give (1000 - 800) / 2 = 100 per side.
        float xOffset = (virtualWidth - width * 200)/2;
        float yOffset = (virtualHeight - height * 200)/2;

        // A small tolerance keeps rounding error from showing the panels when there is no real
        // gap.
        left.gameObject.SetActive(xOffset > 0.0001f);
        right.gameObject.SetActive(xOffset > 0.0001f);
        above.gameObject.SetActive(yOffset > 0.0001f);
        below.gameObject.SetActive(yOffset > 0.0001f);

        float horizontalSize = UICamera.instance.landscape ? 400 : 800;
        float verticalSize = UICamera.instance.landscape ? 800 : 400;

        // A panel narrower than the gap is widened to it, otherwise reset to 400 in landscape or
        // 800 in portrait; only the left panel is checked and the right copies it.
        if ( left.sizeDelta.x < xOffset )
        {
            left.sizeDelta = new Vector2(xOffset, left.sizeDelta.y);
            right.sizeDelta = new Vector2(xOffset, right.sizeDelta.y);
        }
        else
        {
            left.sizeDelta = new Vector2(horizontalSize, left.sizeDelta.y);
            right.sizeDelta = new Vector2(horizontalSize, right.sizeDelta.y);
        }

        if (above.sizeDelta.y < yOffset)
        {
            above.sizeDelta = new Vector2(above.sizeDelta.x, yOffset);
            below.sizeDelta = new Vector2(below.sizeDelta.x, yOffset);
        }
        else
        {
            above.sizeDelta = new Vector2(above.sizeDelta.x, verticalSize);
            below.sizeDelta = new Vector2(below.sizeDelta.x, verticalSize);
        }
    }
}
