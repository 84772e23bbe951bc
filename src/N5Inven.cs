/*
 * Holds the player's progress values and knight roster behind CSecureVar wrappers and exposes them
 * through properties. Knights live in an active list and a reserve list. The active list is capped
 * by a per-princess-level table, and knights of type "sp" do not count toward the cap. A third
 * list records every knight id ever added, without duplicates. The rest derives prices, spell
 * costs, kill points and power from N5Data tables. Awake publishes the instance as Static, and
 * several methods read princessLevel through it.
 */
using System.Collections.Generic;
using PelvovelGuard;
using UnityEngine;

public class N5Inven : MonoBehaviour
{
	/// <summary>
	/// An owned knight entry; only its table id is stored, through CSecureVar.
	/// </summary>
	public class Unit
	{
		private CSecureVar<int> secureLevel = new CSecureVar<int>();
		public int tableID
		{
			get
			{
				return secureLevel.Get();
			}
			set
			{
				secureLevel.Set(value);
			}
		}

		public Unit(int inTableId)
		{
			tableID = inTableId;
		}
	}

	/// <summary>
	/// Set in Awake. Methods here read princessLevel through Static rather than this, so they need
	/// Awake to have run on this instance.
	/// </summary>
	public static N5Inven Static = null;

	public long goldDefault;

	public int gemDefault;

	private CSecureVar<int> securePrincessLevel = new CSecureVar<int>(1);

	private CSecureVar<long> securePrincessExp = new CSecureVar<long>(0L);

	private CSecureVar<long> secureGold = new CSecureVar<long>(0L);

	private CSecureVar<int> secureGem = new CSecureVar<int>(0);

	private CSecureVar<int> secureMaxWave = new CSecureVar<int>(1);

	public int haveUnitDefault = 1;

	/// <summary>
	/// Active knights; the list that GetAttackPower sums.
	/// </summary>
	private List<Unit> listUnit = new List<Unit>();

	/// <summary>
	/// Knights beyond the active cap, waiting to be promoted by RecalculateKnightInven.
	/// </summary>
	private List<Unit> listUnitReserve = new List<Unit>();

	/// <summary>
	/// Every id added by the Add methods, without duplicates; no code here removes from it.
	/// </summary>
	private List<int> listUnitIdHad = new List<int>();

	public int princessLevel
	{
		get
		{
			return securePrincessLevel.Get();
		}
		set
		{
			securePrincessLevel.Set(value);
		}
	}

	public long princessExp
	{
		get
		{
			return securePrincessExp.Get();
		}
		set
		{
			securePrincessExp.Set(value);
		}
	}

	public long haveGold
	{
		get
		{
			return secureGold.Get();
		}
		set
		{
			secureGold.Set(value);
		}
	}

	public int haveGem
	{
		get
		{
			return secureGem.Get();
		}
		set
		{
			secureGem.Set(value);
		}
	}

	public int waveRecent
	{
		get
		{
			return secureMaxWave.Get();
		}
		set
		{
			secureMaxWave.Set(value);
		}
	}

	public void Reset()
	{
	}

	public bool CanBuy(int kinghtId)
	{
		// If the princess level meets the knight's required level, the check compares gold with
		// the gold price; otherwise it compares gems with the gem price.
		return (Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(kinghtId)) ? (haveGold >= N5Data.Static.GetPriceGoldFromKnightTable(kinghtId)) : (haveGem >= N5Data.Static.GetPriceGemFromKnightTable(kinghtId));
	}

	public void AddUnitDefault()
	{
		// Clears the active list, so any earlier active units are dropped; the reserve and the
		// list of ids ever added are left untouched.
		listUnit.Clear();
		listUnit.Add(new Unit(N5Config.Static.defaultKnightId));
		if (!listUnitIdHad.Contains(N5Config.Static.defaultKnightId))
		{
			listUnitIdHad.Add(N5Config.Static.defaultKnightId);
		}
	}

	public void AddUnitByLevel(int tableId)
	{
		// The cap comes from the princess level. Knights of type "sp" are not counted, so they do
		// not use up a slot.
		int haveKnightActive = GetHaveKnightActive();
		int maxKnightLevelTable = N5Data.Static.GetMaxKnightLevelTable(Static.princessLevel);
		if (haveKnightActive < maxKnightLevelTable)
		{
			listUnit.Add(new Unit(tableId));
		}
		else
		{
			listUnitReserve.Add(new Unit(tableId));
		}
		if (!listUnitIdHad.Contains(tableId))
		{
			listUnitIdHad.Add(tableId);
		}
	}

	public void AddUnitDirect(int tableId)
	{
		// Adds to the active list without checking the cap, unlike AddUnitByLevel.
		listUnit.Add(new Unit(tableId));
		if (!listUnitIdHad.Contains(tableId))
		{
			listUnitIdHad.Add(tableId);
		}
	}

	public void AddUnitReserveDirect(int tableId)
	{
		listUnitReserve.Add(new Unit(tableId));
		if (!listUnitIdHad.Contains(tableId))
		{
			listUnitIdHad.Add(tableId);
		}
	}

	public void RecalculateKnightInven()
	{
		int count = GetHaveKnightActive();
		int maxKnightLevelTable = N5Data.Static.GetMaxKnightLevelTable(Static.princessLevel);
		// Both lists are sorted by ascending power, which puts the strongest reserve knight last.
		listUnit.Sort(delegate(Unit leftUnit, Unit rightUnit)
		{
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
		});
		listUnitReserve.Sort(delegate(Unit leftUnit, Unit rightUnit)
		{
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
		});
		// Promotes up to (cap - active count) knights from the end of the reserve, strongest
		// first. For example, with cap 5, 3 active and 4 in reserve, two are moved and two stay in
		// reserve. The final sorts restore the order after the appends.
		if (maxKnightLevelTable > count && listUnitReserve.Count > 0)
		{
			for (int i = 0; i < maxKnightLevelTable - count; i++)
			{
				if (listUnitReserve.Count > 0)
				{
					Unit unit = listUnitReserve[listUnitReserve.Count - 1];
					listUnit.Add(unit);
					listUnitReserve.Remove(unit);
				}
			}
		}
		listUnit.Sort(delegate(Unit leftUnit, Unit rightUnit)
		{
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
		});
		listUnitReserve.Sort(delegate(Unit leftUnit, Unit rightUnit)
		{
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
		});
	}

	public List<Unit> GetUnitList()
	{
		// Returns the live list, so changes made by callers alter the inventory directly.
		return listUnit;
	}

	public List<int> GetUnitIdListHad()
	{
		return listUnitIdHad;
	}

	public List<Unit> GetUnitListReserve()
	{
		return listUnitReserve;
	}

	public bool HaveAlreadyKnight(int knightId)
	{
		return listUnitIdHad.Contains(knightId);
	}

	public int GetAttackPower()
	{
		// Sums power over the active knights only; the reserve is ignored, and "sp" knights are
		// included.
		int power = 0;
		foreach (Unit item in listUnit)
		{
			power += N5Data.Static.GetPowerFromKnightTable(item.tableID);
		}
		return power;
	}

	public int GetKillPoint(int levelOfMob, N5UnitBlock.Type typeOfMob, int inStage, int inWave)
	{
		// Points are baseKillPoint × wave times a type factor: NORMAL 1, LEADER 1.8, BOSS 2.2,
		// GOLD 4; any other type yields 0. For example, base 10, wave 3 and LEADER give 10 × 3 ×
		// 1.8 = 54.
		float killPoint = 0f;
		float averageMobCountByStep = N5Data.Static.GetAverageMobCountByStep(inStage, 10);
		if (typeOfMob == N5UnitBlock.Type.NORMAL)
		{
			killPoint = (float)N5Config.Static.baseKillPoint * inWave;
		}
		if (typeOfMob == N5UnitBlock.Type.LEADER)
		{
			killPoint = (float)N5Config.Static.baseKillPoint * inWave * 1.8f;
		}
		if (typeOfMob == N5UnitBlock.Type.BOSS)
		{
			killPoint = (float)N5Config.Static.baseKillPoint * inWave * 2.2f;
		}
		if (typeOfMob == N5UnitBlock.Type.GOLD)
		{
			killPoint = (float)N5Config.Static.baseKillPoint * inWave * 4f;
		}
		return Mathf.RoundToInt(killPoint);
	}

	public int GetSpellCostThunder()
	{
		// Spell costs scale with princess level through the level table, except heal, which is a
		// fixed config value.
		return N5Data.Static.GetCostFromLevelTable_Skill1(Static.princessLevel);
	}

	public int GetSpellCostSpearTrap()
	{
		return N5Data.Static.GetCostFromLevelTable_Skill2(Static.princessLevel);
	}

	public int GetSpellCostHeal()
	{
		return N5Config.Static.spellCostGoldHeal;
	}

	public int GetWatchAdReward(int inLevel)
	{
		return N5Data.Static.GetAdRewardLevelTable(inLevel);
	}

	public int GetHaveKnight()
	{
		// Counts non-"sp" knights across both lists. GetHaveKnightActive counts the active list
		// only and is the figure compared against the cap.
		int count = 0;
		foreach (Unit item in listUnit)
		{
			if (!N5Data.Static.IsTypeFromKnightTable("sp", item.tableID))
			{
				count++;
			}
		}
		foreach (Unit item in listUnitReserve)
		{
			if (!N5Data.Static.IsTypeFromKnightTable("sp", item.tableID))
			{
				count++;
			}
		}
		return count;
	}

	public int GetHaveKnightActive()
	{
		int count = 0;
		foreach (Unit item in listUnit)
		{
			if (!N5Data.Static.IsTypeFromKnightTable("sp", item.tableID))
			{
				count++;
			}
		}
		return count;
	}

	private void Awake()
	{
		Static = this;
	}

	private void OnDestroy()
	{
	}
}
