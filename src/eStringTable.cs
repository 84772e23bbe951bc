/// <summary>
/// Ids of the string table (N5Data.GetString) for messages.
/// </summary>
public static class eStringTable
{
	public const int ERROR_TITLE = 20001;
	public const int ERROR_NETWORK_OR_AUTH = 20012;
	public const int SHARE_DONE = 20029;
}
