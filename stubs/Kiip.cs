// Stand-in for the Kiip rewards SDK: no ad and no reward. A saved moment is answered at once with "finished,
// nothing to show" unless a test's own call gave content (GiveContent); then showPoptart raises show → content →
// dismiss in that order. Own code; its state is cleared by Engine.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Kiip : MonoBehaviour
{
	/// <summary>A reward given by a moment.</summary>
	public class Content
	{
		public int quantity;
	}

	public static event Action<string> sessionFailedToStartEvent;
	public static event Action sessionStartedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action<bool> onSaveMomentFinishedEvent;
	public static event Action<Content> onContentEvent;
	public static event Action onShowNotificationEvent;
	public static event Action onClickNotificationEvent;
	public static event Action onDismissNotificationEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;
	public static event Action onShowPoptartEvent;
	public static event Action onDismissPoptartEvent;
	public static event Action onVideoShowEvent;
	public static event Action onVideoDismissEvent;

	/// <summary>Host-side: the moments saved so far.</summary>
	public static readonly List<string> savedMoments = new List<string>();
	static Content given, ready;

	static Kiip() { Engine.onReset += () => { savedMoments.Clear(); given = ready = null; }; }

	/// <summary>Host-side: the next saved moment gets this content.</summary>
	public static void GiveContent(Content content) { given = content; }

	public static void saveMoment(string momentId)
	{
		savedMoments.Add(momentId);
		ready = given;
		given = null;
		if (onSaveMomentFinishedEvent != null) onSaveMomentFinishedEvent(ready != null);
	}

	/// <summary>Shows the content of the last saved moment: show, content, dismiss. Nothing to show → nothing.</summary>
	public static void showPoptart()
	{
		Content content = ready;
		ready = null;
		if (content == null) return;
		if (onShowPoptartEvent != null) onShowPoptartEvent();
		if (onContentEvent != null) onContentEvent(content);
		if (onDismissPoptartEvent != null) onDismissPoptartEvent();
	}
}
