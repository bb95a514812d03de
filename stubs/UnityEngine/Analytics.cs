// Stand-in for the Unity engine: UnityEngine.Analytics (legacy CustomEvent). Nothing is sent: every event is kept
// in Analytics.events (host-side, cleared by Engine.Reset).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	/// <summary>One event given to Analytics.CustomEvent (host-side).</summary>
	public record AnalyticsEvent(string Name, IDictionary<string, object> Data);

	public static class Analytics
	{
		/// <summary>Host-side: the events sent so far, oldest first.</summary>
		public static readonly List<AnalyticsEvent> events = new List<AnalyticsEvent>();

		static Analytics() { Engine.onReset += events.Clear; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add(new AnalyticsEvent(customEventName, new Dictionary<string, object>(eventData ?? new Dictionary<string, object>())));
			return AnalyticsResult.Ok;
		}
	}
}
