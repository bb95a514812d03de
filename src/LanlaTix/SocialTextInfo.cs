namespace LanlaTix
{
	/// <summary>
	/// One share text: name is "facebook" or "twitter".
	/// </summary>
	public class SocialTextInfo
	{
		public string name { get; set; }
		public string text { get; set; }
	}
}
