using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll-list placement: list indices start at ConstListIndexPadd; FocusScrollPosition scrolls a
/// vertical list so that the row at the given index shows.
/// </summary>
public static class N5UIContentPositioner
{
	public const int ConstListIndexPadd = 0;

	public static void FocusScrollPosition(ScrollRect rect, int index)
	{
		int count = 0;
		foreach (Transform child in rect.content)
		{
			if (child.gameObject.activeSelf)
			{
				++count;
			}
		}

		rect.verticalNormalizedPosition = count > 1 ? 1.0f - Mathf.Clamp01((float)index / (count - 1)) : 1.0f;
	}
}
