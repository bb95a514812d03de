namespace LanlaTix
{
	/// <summary>
	/// Why EnterReferralCode failed; picks the popup it shows.
	/// </summary>
	public enum REF_CODE_ERROR
	{
		BLANK,
		ALREADY_USED,
		REFER_HIMSELF,
		WRONG,
		ERROR,
		CONNECTION_ERROR
	}
}
