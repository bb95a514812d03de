using System;

public static class CUtils
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The current time in seconds since 1970 (UTC), with sub-second precision. Callers only
	/// compare differences, e.g. taps less than 0.7 s apart.
	/// </summary>
	public static double GetCurrentTime()
	{
		return (DateTime.UtcNow - epoch).TotalSeconds;
	}
}
