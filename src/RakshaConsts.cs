public static class RakshaConsts
{
	/// <summary>
	/// Matches the "config" channel used as a literal elsewhere.
	/// </summary>
	public const string LOG_CH = "config";
}
