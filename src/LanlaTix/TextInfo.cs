namespace LanlaTix
{
	/// <summary>
	/// SocialText's answer data when it is an object: the share texts and the user's messages.
	/// </summary>
	public class TextInfo
	{
		public SocialTextInfo[] dtext { get; set; }
		public MessageTextInfo[] umessages { get; set; }
	}
}
