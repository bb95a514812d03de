using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty engine: no scene objects, no saved prefs, time zero, and no
/// handlers left in the platform's static events by earlier tests' game managers (a new process
/// starts with none).
/// </summary>
public abstract class TestBase
{
	protected TestBase()
	{
		UnityEngine.Engine.Reset();
		foreach (Type type in new[] { typeof(TALNETRO.TalnetroGameConnector), typeof(TALNETRO.Scene), typeof(TALNETRO.PlatformPanelManager), typeof(TALNETRO.NetworkCommunication) })
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(null, null);
	}
}
