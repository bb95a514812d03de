namespace LanlaTix
{
	/// <summary>
	/// RegisterApp's answer data: the app id and token the platform keeps in PlayerPrefs
	/// ("BigTimeAppID", "BigTimeAppToken").
	/// </summary>
	public class AppRegistration
	{
		public string appId { get; set; }
		public string token { get; set; }
	}
}
