public static class RakshaConsts
{
	/// <summary>
	/// The log channel of the config handles.
	/// </summary>
	public const string LOG_CH = "config";
}
