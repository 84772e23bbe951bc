/*
 * Declares the state values and two static knight comparers, both reading knight data from
 * N5Data.Static.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
	public enum Status
	{
		PREFARE,
		IDLE,
		GOTO_READY,
		GOTO_IDLE,
		READY,
		ON_GAME,
		BREAK,
		TIP,
		END
	}

	private static int CompareKnightId(int leftId, int rightId)
	{
		bool leftSpecial = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
		bool rightSpecial = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
		if (leftSpecial != rightSpecial)
		{
			// Non-special knights sort before special ones: if only the right knight is special,
			// the left comes first (-1).
			return rightSpecial ? -1 : 1;
		}
		// Within the same type, lower power sorts first.
		return N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId));
	}

	private static int CompareKnightDisplayLevel(string left, string right)
	{
		// The arguments are swapped, so higher display levels sort first; ids must parse as ints,
		// or int.Parse throws.
		return N5Data.Static.GetDisplayLevelKnight(int.Parse(right)).CompareTo(N5Data.Static.GetDisplayLevelKnight(int.Parse(left)));
	}
}
