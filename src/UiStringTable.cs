/// <summary>
/// Ids of the string table (N5Data.GetString) for screen texts.
/// </summary>
public static class UiStringTable
{
	public const int TITLE_REVIEW = 10208;
}
