namespace LanlaTix
{
	/// <summary>
	/// A message for the user; shown as a popup when popup is true, as a ticket reward when
	/// reward is above zero.
	/// </summary>
	public class MessageTextInfo
	{
		public bool popup { get; set; }
		public long reward { get; set; }
		public string message { get; set; }
		public string subject { get; set; }
		public string buttonText { get; set; }
		public string buttonLink { get; set; }
	}
}
