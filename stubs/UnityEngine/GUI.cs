// Stand-in for the Unity engine: immediate-mode GUILayout. Nothing is drawn; layout calls are accepted.
// A button is "clicked" by the host: GUILayout.Click(label) makes Button(label) return true during the next OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUILayout
	{
		static readonly HashSet<string> clicks = new HashSet<string>();

		static GUILayout() { Engine.onReset += clicks.Clear; }

		/// <summary>Host-side: Button(label) returns true during the next OnGUI pass.</summary>
		public static void Click(string label) { clicks.Add(label); }

		public static bool Button(string text, params GUILayoutOption[] options) { return clicks.Remove(text); }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
