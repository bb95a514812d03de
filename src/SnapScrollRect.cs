using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Pages a horizontal ScrollRect whose content holds one child per page (the level select's pages
/// of 20 level buttons) and reports the page it lands on.
/// </summary>
public class SnapScrollRect : MonoBehaviour
{
	public ScrollRect scrollRect;

	public Action<int> onPageChanged;

	int currentPage;

	void Awake()
	{
		if (scrollRect == null)
			scrollRect = GetComponent<ScrollRect>();
	}

	int PageCount
	{
		get { return Mathf.Max(1, scrollRect.content.childCount); }
	}

	/// <summary>
	/// Snaps to the page, clamped to the pages there are, and raises onPageChanged even when the
	/// page stays the same, so listeners can refresh.
	/// </summary>
	public void SetPage(int page)
	{
		currentPage = Mathf.Clamp(page, 0, PageCount - 1);
		scrollRect.StopMovement();
		scrollRect.horizontalNormalizedPosition = PageCount > 1 ? (float)currentPage / (PageCount - 1) : 0;
		if (onPageChanged != null) onPageChanged(currentPage);
	}

	/// <summary>
	/// Button callbacks of the page arrows.
	/// </summary>
	public void NextPage()
	{
		SetPage(currentPage + 1);
	}

	public void PreviousPage()
	{
		SetPage(currentPage - 1);
	}
}
