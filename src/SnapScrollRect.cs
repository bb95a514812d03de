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

	/// <summary>
	/// Snaps to the page and raises onPageChanged even when the page stays the same, so listeners
	/// can refresh. The arrows are hidden at the ends, so the page is always one there is.
	/// </summary>
	public void SetPage(int page)
	{
		currentPage = page;
		scrollRect.StopMovement();
		scrollRect.horizontalNormalizedPosition = (float)currentPage / (scrollRect.content.childCount - 1);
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
