using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty engine: no scene objects, no saved prefs, time zero.
/// </summary>
public abstract class TestBase
{
	protected TestBase()
	{
		UnityEngine.Engine.Reset();
	}
}
