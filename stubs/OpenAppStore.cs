// Stand-in for the platform's OpenAppStore (opens the store page of an app): opens nothing; records each request
// in OpenAppStore.opened (cleared by Engine.Reset). Own code.
using System.Collections.Generic;
using UnityEngine;

namespace TALNETRO
{
	public static class OpenAppStore
	{
		/// <summary>Host-side: the store pages asked for, oldest first.</summary>
		public static readonly List<(string iosAppId, string androidPackage)> opened = new List<(string, string)>();

		static OpenAppStore() { Engine.onReset += opened.Clear; }

		public static void Open(string iosAppId, string androidPackage)
		{
			opened.Add((iosAppId, androidPackage));
		}
	}
}
