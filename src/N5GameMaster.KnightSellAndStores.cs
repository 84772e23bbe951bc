/*
 * Runs the knight-management panel's sell, confirm and cancel actions, the gold and gem stores,
 * continue and restart, cloud backup and restore, and a few popup buttons. Selling edits two
 * working count maps, dicKnightHaveID for active knights and dicKnightHaveIDReserve for reserve
 * ones, and removes matching units from the inventory lists right away. Confirming then rebuilds
 * both inventory unit lists from those maps through ApplyKnightManageOperation. Each popup
 * registers its close handler with N5SceneManager.RegisterClose and unregisters it when it closes.
 * The stores pause the game by saving Time.timeScale into timeScaleOldKnightManage and setting it
 * to 0, and closing restores the saved value, raised to at least 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.Status>
{
	/// <summary>
	/// Sells one knight with table id inId, taking it from the active count when that is above zero
	/// and from the reserve otherwise. An active sale also promotes one reserve knight into the
	/// active roster. The sale adds the table's sell price to gold and refreshes the counters, list
	/// rows and limit colours.
	/// </summary>
	private void SellInKnightManager(int inId)
	{
		// Read before the sale. At the end it decides the counter colours and whether the delete
		// button stays enabled.
		int maxKnightLevelTable = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
		// A negative id returns at once, so the guide hiding and colour refresh at the end do not
		// run.
		if (inId < 0)
		{
			UnityEngine.Debug.LogError("ON_CLICK_KNIGHT_DELETE - Cannot Sell...");
			return;
		}
		// An id missing from dicKnightHaveID sells nothing, but the guide hiding and colour
		// refresh below still run.
		if (this.dicKnightHaveID.ContainsKey(inId))
		{
			// Example: with active 0 and reserve 2 for this id, the sale comes from the reserve
			// and leaves it at 1.
			Dictionary<int, int> dicSellFrom = (this.dicKnightHaveID[inId] <= 0) ? this.dicKnightHaveIDReserve : this.dicKnightHaveID;
			int countInRoster = dicSellFrom[inId];
			// A zero count in the chosen map sells nothing and pays no gold.
			if (countInRoster > 0)
			{
				dicSellFrom[inId] = countInRoster - 1;
				bool repaintAll = true;
				// Read after the decrement, so the value already excludes the knight being sold.
				// It only feeds repaintAll below.
				int totalInKnightManager = this.GetTotalInKnightManager();
				if (dicSellFrom == this.dicKnightHaveID)
				{
					// Sorts in place. Knights of type "sp" come first and non-"sp" after, each
					// group by ascending power. ApplyKnightManageOperation later adds units in
					// this order.
					this.listKnightHaveID.Sort((int leftId, int rightId) => (N5Data.Static.IsTypeFromKnightTable("sp", leftId) != N5Data.Static.IsTypeFromKnightTable("sp", rightId)) ? (N5Data.Static.IsTypeFromKnightTable("sp", rightId) ? 1 : -1) : N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId)));
					// Walking from the end tries the strongest non-"sp" knight first and the "sp"
					// ones last, promoting the first id with reserve stock. Example: list [sp 9
					// (50), 3 (10), 7 (40)] checks 7 first; if reserve[7] is 1 it becomes 0,
					// active[7] goes up by 1 and power rises by 40. The knight count is not
					// changed by a promotion.
					for (int i = this.listKnightHaveID.Count - 1; i >= 0; i--)
					{
						int knightId = this.listKnightHaveID[i];
						// Indexing assumes every id in listKnightHaveID has an entry in
						// dicKnightHaveIDReserve, or it throws KeyNotFoundException.
						if (this.dicKnightHaveIDReserve[knightId] > 0)
						{
							this.dicKnightHaveIDReserve[knightId]--;
							this.dicKnightHaveID[knightId]++;
							this.knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(knightId);
							break;
						}
					}
					// Removes the first inventory unit with this table id from the active list and
					// saves at once. The break matters, because a List changed during foreach
					// throws on its next step.
					List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
					foreach (N5Inven.Unit item in unitList)
					{
						if (item.tableID == inId)
						{
							unitList.Remove(item);
							N5Application.Static.Save();
							N5Application.Static.SaveGameRecent();
							break;
						}
					}
				}
				else
				{
					// Same removal on the reserve unit list, for a sale that came from the
					// reserve.
					List<N5Inven.Unit> unitListReserve = N5Inven.Static.GetUnitListReserve();
					foreach (N5Inven.Unit item in unitListReserve)
					{
						if (item.tableID == inId)
						{
							unitListReserve.Remove(item);
							N5Application.Static.Save();
							N5Application.Static.SaveGameRecent();
							break;
						}
					}
				}
				// The id leaves listKnightHaveID only when both counts are below 1, so confirm
				// writes no units for it. Its row stays in dicListItemKnight.
				if (this.dicKnightHaveIDReserve[inId] < 1 && this.dicKnightHaveID[inId] < 1)
				{
					this.listKnightHaveID.Remove(inId);
				}
				repaintAll = (totalInKnightManager <= 1);
				this.dicListItemKnight[inId].SetHave(this.dicKnightHaveID[inId], this.dicKnightHaveIDReserve[inId], false);
				// Every row is refreshed, because a promotion can change the counts of a knight
				// other than the one sold.
				foreach (int key in this.dicListItemKnight.Keys)
				{
					if (this.dicKnightHaveID.ContainsKey(key) || this.dicKnightHaveIDReserve.ContainsKey(key))
					{
						this.dicListItemKnight[key].SetHave(this.dicKnightHaveID[key], this.dicKnightHaveIDReserve[key], false);
					}
				}
				// The count goes down on the sale of a knight that is not "sp". Power goes down only
				// for an active sale, because reserve knights were never counted in knightPowerOnManage.
				if (!N5Data.Static.IsTypeFromKnightTable("sp", inId))
				{
					this.knightNumberOnManage--;
				}
				if (dicSellFrom == this.dicKnightHaveID)
				{
					this.knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(inId);
				}
				// Pushes the updated totals to the labels and pulses both with a 1.35 scale tween.
				this.textKnightPower.text = this.knightPowerOnManage.ToString();
				this.textKnightNumber.text = this.knightNumberOnManage.ToString();
				this.PlayEffectTextScaleByNGUITween(Vector3.one, this.textKnightPower, 1.35f, 0f);
				this.PlayEffectTextScaleByNGUITween(Vector3.one, this.textKnightNumber, 1.35f, 0f);
				if (this.dicListItemKnight[inId].textHave)
				{
					this.PlayEffectTextScaleByNGUITween(Vector3.one, this.dicListItemKnight[inId].textHave, 1.35f, 0f);
				}
				// The sell price comes from the knight table. Gold is added after the Save calls
				// above, so it is written by a later save, such as the one in
				// ON_CLICK_KNIGHT_CONFIRM.
				int sellPriceGoldFromKnightTable = N5Data.Static.GetSellPriceGoldFromKnightTable(inId);
				N5Inven.Static.haveGold += sellPriceGoldFromKnightTable;
				this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textHaveGoldInGame);
				this.PlayEffectTextScaleByNGUITween(this.originalLocalScaleGold, this.textHaveGoldInGame, 1.25f, 0f);
				this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textKnightManageGoldHave);
				this.PlayEffectTextScaleByNGUITween(this.originalLocalScaleGold, this.textKnightManageGoldHave, 1.25f, 0f);
				this.AddDigitEffectNormal(this.textKnightManageGoldHave.transform, sellPriceGoldFromKnightTable, "+");
				// Runs only when the total read before the refresh was at most 1. It redraws the
				// rows with a true final flag.
				if (repaintAll)
				{
					foreach (int key in this.dicListItemKnight.Keys)
					{
						if (this.dicKnightHaveID.ContainsKey(key))
						{
							this.dicListItemKnight[key].SetHave(this.dicKnightHaveID[key], this.dicKnightHaveIDReserve[key], true);
						}
					}
				}
			}
		}
		// The guide is hidden after every call, including calls that sold nothing.
		if (this.rootGuideKnightManage.activeSelf)
		{
			this.rootGuideKnightManage.SetActive(false);
		}
		int totalAfterSell = this.GetTotalInKnightManager();
		// The cream colour marks a total within the limit, and red marks a total over it.
		Color color = new Color(1f, 0.973f, 0.824f);
		this.textKnightNumberTotal.color = ((totalAfterSell <= maxKnightLevelTable) ? color : Color.red);
		this.textKnightNumber.color = ((totalAfterSell <= maxKnightLevelTable) ? color : Color.red);
		// Delete stays clickable only while the total exceeds the limit. Example: limit 10 and
		// total 10 after a sale disables it, so no further sale can push the roster below the
		// limit by this button.
		this.buttonKnightManageDelete.interactable = (totalAfterSell > maxKnightLevelTable);
	}

	/// <summary>
	/// Applies the knight changes and closes the panel, then opens the gold store.
	/// </summary>
	public void ON_CLICK_KNIGHT_MANAGE_GOLD()
	{
		this.ON_CLICK_KNIGHT_CONFIRM();
		this.ON_CLICK_STORE_GOLD();
	}

	/// <summary>
	/// Needs server authentication. Without it, an error dialog with an empty callback is shown and
	/// the panel stays open.
	/// </summary>
	public void ON_CLICK_KNIGHT_MANAGE_GEM()
	{
		if (!N5GameServerIf.Static.doneGameServerAuth)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20018), delegate(N5UIDialogMessage.Result result)
			{
			});
			return;
		}
		this.ON_CLICK_KNIGHT_CONFIRM();
		this.ON_CLICK_STORE_GEM();
	}

	/// <summary>
	/// Clears both inventory unit lists and refills them from the working maps, walking
	/// listKnightHaveID so units come out in its order. Ids not in that list are dropped. Example:
	/// list [3,7], active {3:2,7:0}, reserve {3:0,7:1} yields active units 3,3 and reserve unit 7.
	/// </summary>
	private void ApplyKnightManageOperation()
	{
		List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
		unitList.Clear();
		foreach (int item in this.listKnightHaveID)
		{
			if (this.dicKnightHaveID.ContainsKey(item))
			{
				for (int i = 0; i < this.dicKnightHaveID[item]; i++)
				{
					N5Inven.Static.AddUnitDirect(item);
				}
			}
		}
		unitList = N5Inven.Static.GetUnitListReserve();
		unitList.Clear();
		foreach (int item in this.listKnightHaveID)
		{
			if (this.dicKnightHaveIDReserve.ContainsKey(item))
			{
				for (int j = 0; j < this.dicKnightHaveIDReserve[item]; j++)
				{
					N5Inven.Static.AddUnitReserveDirect(item);
				}
			}
		}
	}

	public void ON_CLICK_KNIGHT_CONFIRM()
	{
		// With an empty id list nothing happens and the panel stays open.
		if (this.listKnightHaveID.Count < 1)
		{
			return;
		}
		this.knightObject.SetActive(false);
		// The knight panel's registered close action is this method, so it is unregistered here to
		// keep a back press from running it again.
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_KNIGHT_CONFIRM));
		// Must run before the save below, so the rebuilt unit lists are what gets written.
		this.ApplyKnightManageOperation();
		base.StopCoroutine("CoroutineDelayKnightsPanel");
		base.StopCoroutine("CoroutineSetRecentGCKnightSlot");
		// Destroys the row GameObjects but leaves dicListItemKnight holding the destroyed items.
		foreach (N5UIListItemKnight n5UIListItemKnight in this.dicListItemKnight.Values)
		{
			UnityEngine.Object.Destroy(n5UIListItemKnight.gameObject);
		}
		this.EVENT_REFRESH_UI();
		// Restores the saved time scale but never below 1. Example: a saved 0 gives 1, and a saved
		// 2 stays 2.
		UnityEngine.Time.timeScale = ((this.timeScaleOldKnightManage >= 1f) ? this.timeScaleOldKnightManage : 1f);
		N5Application.Static.Save();
		N5Application.Static.SaveGameRecent();
		int haveKnightActive = N5Inven.Static.GetHaveKnightActive();
		int maxKnightLevelTable = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
		// The knight-limit tip is hidden only once the active count fits the limit for the
		// princess level.
		if (haveKnightActive <= maxKnightLevelTable && this.tipKnightManage.activeSelf)
		{
			this.tipKnightManage.SetActive(false);
		}
		if (this.rootGuideKnightManage.activeSelf)
		{
			this.rootGuideKnightManage.SetActive(false);
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Closes the panel without ApplyKnightManageOperation, so the working counts are dropped.
	/// Inventory removals and gold already made by SellInKnightManager stay in place.
	/// </summary>
	public void ON_CLICK_KNIGHT_CANCEL()
	{
		base.StopCoroutine("CoroutineDelayKnightsPanel");
		base.StopCoroutine("CoroutineSetRecentGCKnightSlot");
		this.knightObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_KNIGHT_CONFIRM));
		foreach (N5UIListItemKnight n5UIListItemKnight in this.dicListItemKnight.Values)
		{
			UnityEngine.Object.Destroy(n5UIListItemKnight.gameObject);
		}
		UnityEngine.Time.timeScale = ((this.timeScaleOldKnightManage >= 1f) ? this.timeScaleOldKnightManage : 1f);
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void ON_CLICK_KNIGHT_PERMISSION_CLOSE()
	{
		this.knightSharePermission.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_KNIGHT_PERMISSION_CLOSE));
	}

	public void ON_CLICK_CONTINUE()
	{
		N5SceneManager.Static.isRestart = false;
		// A configured start wave above 1 wins. Otherwise play resumes at the most recent wave.
		N5SceneManager.Static.startWave = ((N5Config.Static.startWave <= 1) ? N5Inven.Static.waveRecent : N5Config.Static.startWave);
		N5CSVParserStage.Wave_Type waveType = N5Data.Static.GetWaveType(N5SceneManager.Static.startWave);
		// Bonus waves are skipped. Example: config 1 and a recent wave 12 of type BONUS start at
		// 13.
		if (waveType == N5CSVParserStage.Wave_Type.BONUS)
		{
			N5SceneManager.Static.startWave++;
		}
		LsEventListener.Broadcast("EVENT_START_GAME", new object[0]);
	}

	public void ON_CLICK_RESTART()
	{
		this.canvasRestart.SetActive(true);
		N5SceneManager.Static.RegisterClose(new Action(this.ON_CLICK_RESTART_CANCEL));
	}

	public void ON_CLICK_RESTART_OK()
	{
		N5SceneManager.Static.isRestart = true;
		// A restart takes the configured start wave as it is, with no bonus-wave check.
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		LsEventListener.Broadcast("EVENT_START_GAME", new object[0]);
		this.canvasRestart.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_RESTART_CANCEL));
	}

	public void ON_CLICK_RESTART_CANCEL()
	{
		this.canvasRestart.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_RESTART_CANCEL));
	}

	/// <summary>
	/// Shows the gold store and hides the gem store, moving the registered close action to match.
	/// Packages 0 to 3 show their gold amounts and gem costs. The game is then paused, and the
	/// current scale is saved for the close.
	/// </summary>
	public void ON_CLICK_STORE_GOLD()
	{
		this.storeGoldRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(new Action(this.ON_CLICK_STORE_GOLD_CLOSE));
		this.storeGemRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_STORE_GEM_CLOSE));
		this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGoldHaveGem);
		this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGoldHaveGold);
		this.SetDigitWithScaling((long)N5Config.Static.storeGemNumberProductFree, this.textStoreGoldNumberFree);
		this.SetDigitWithScaling((long)LsIApManager.Static.GetGiveGoldFromGoldStore(0), this.textStoreGoldChangeGold0);
		this.SetDigitWithScaling((long)LsIApManager.Static.GetGiveGoldFromGoldStore(1), this.textStoreGoldChangeGold1);
		this.SetDigitWithScaling((long)LsIApManager.Static.GetGiveGoldFromGoldStore(2), this.textStoreGoldChangeGold2);
		this.SetDigitWithScaling((long)LsIApManager.Static.GetGiveGoldFromGoldStore(3), this.textStoreGoldChangeGold3);
		this.textStoreGoldUseGem0.text = LsIApManager.Static.GetUseGemFromGoldStore(0).ToString();
		this.textStoreGoldUseGem1.text = LsIApManager.Static.GetUseGemFromGoldStore(1).ToString();
		this.textStoreGoldUseGem2.text = LsIApManager.Static.GetUseGemFromGoldStore(2).ToString();
		this.textStoreGoldUseGem3.text = LsIApManager.Static.GetUseGemFromGoldStore(3).ToString();
		this.timeScaleOldKnightManage = UnityEngine.Time.timeScale;
		UnityEngine.Time.timeScale = 0f;
		base.StopCoroutine("CoroutineAdDisplayTimeCheckGold");
		base.StartCoroutine("CoroutineAdDisplayTimeCheckGold");
	}

	/// <summary>
	/// Disables and greys the watch-ad button, loads the stored ad display time, and ends after one
	/// frame.
	/// </summary>
	private IEnumerator CoroutineAdDisplayTimeCheckGold()
	{
		this.buttonStoreGoldWatchAd.interactable = false;
		this.imageStoreGoldWatchAd.color = ((!this.buttonStoreGoldWatchAd.interactable) ? Color.gray : Color.white);
		N5Application.Static.saveData.LoadAdDisplayTime();
		yield return null;
		yield break;
	}

	/// <summary>
	/// Restores the time scale. If needGobackStore is set, it clears the flag and reopens knight
	/// management.
	/// </summary>
	public void ON_CLICK_STORE_GOLD_CLOSE()
	{
		this.storeGoldRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_STORE_GOLD_CLOSE));
		UnityEngine.Time.timeScale = ((this.timeScaleOldKnightManage >= 1f) ? this.timeScaleOldKnightManage : 1f);
		base.StopCoroutine("CoroutineAdDisplayTimeCheckGold");
		if (this.needGobackStore)
		{
			this.needGobackStore = false;
			this.ON_CLICK_KNIGHT_MANAGE();
		}
	}

	/// <summary>
	/// Buys package 0 when the gem balance covers its cost. Otherwise it opens the gem store. The
	/// next three handlers do the same for packages 1 to 3.
	/// </summary>
	public void ON_CLICK_STORE_GOLD_BUY0()
	{
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(0))
		{
			this.EVENT_STORE_BUY_GOLD(0);
		}
		else
		{
			this.ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY1()
	{
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(1))
		{
			this.EVENT_STORE_BUY_GOLD(1);
		}
		else
		{
			this.ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY2()
	{
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(2))
		{
			this.EVENT_STORE_BUY_GOLD(2);
		}
		else
		{
			this.ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY3()
	{
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(3))
		{
			this.EVENT_STORE_BUY_GOLD(3);
		}
		else
		{
			this.ON_CLICK_STORE_GEM();
		}
	}

	/// <summary>
	/// Needs network reachability. It starts a product info request, and CoroutineStoreGem opens
	/// the store once the request ends.
	/// </summary>
	public void ON_CLICK_STORE_GEM()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.RequestProductInfo();
		base.StartCoroutine("CoroutineStoreGem");
	}

	/// <summary>
	/// Same as ON_CLICK_STORE_GEM, but it also requires server authentication first.
	/// </summary>
	public void ON_CLICK_STORE_GEM_ONGAME()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		if (!N5GameServerIf.Static.doneGameServerAuth)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(20018), delegate(N5UIDialogMessage.Result result)
			{
			});
			return;
		}
		N5GameServerIf.Static.RequestProductInfo();
		base.StartCoroutine("CoroutineStoreGem");
	}

	/// <summary>
	/// Polls once per frame while the request is in flight. If the request did not complete, it
	/// ends without opening the store or showing a message.
	/// </summary>
	private IEnumerator CoroutineStoreGem()
	{
		while (N5GameServerIf.Static.onProductInfoRequest)
		{
			yield return null;
		}
		if (!N5GameServerIf.Static.productInfoComplete)
		{
			yield break;
		}
		this.storeGemRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(new Action(this.ON_CLICK_STORE_GEM_CLOSE));
		this.storeGoldRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_STORE_GOLD_CLOSE));
		this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGemHaveGem);
		this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGemHaveGold);
		this.textStoreGemNumberFree.text = N5Config.Static.storeGemNumberProductFree.ToString();
		// Reads five products at indices 0 to 4. Amounts are cast to int, and prices use two
		// decimals, for example 12.5 becomes "¥12.50".
		RalreVio.ProductInfo[] arrayProductInfo = N5GameServerIf.Static.GetProductInfo();
		this.textStoreGemNumber0.text = ((int)arrayProductInfo[0].Amount).ToString();
		this.textStoreGemNumber1.text = ((int)arrayProductInfo[1].Amount).ToString();
		this.textStoreGemNumber2.text = ((int)arrayProductInfo[2].Amount).ToString();
		this.textStoreGemNumber3.text = ((int)arrayProductInfo[3].Amount).ToString();
		this.textStoreGemNumber4.text = ((int)arrayProductInfo[4].Amount).ToString();
		this.textStoreGemBonusNumber0.text = ((int)arrayProductInfo[0].AmountExtra).ToString();
		this.textStoreGemBonusNumber1.text = ((int)arrayProductInfo[1].AmountExtra).ToString();
		this.textStoreGemBonusNumber2.text = ((int)arrayProductInfo[2].AmountExtra).ToString();
		this.textStoreGemBonusNumber3.text = ((int)arrayProductInfo[3].AmountExtra).ToString();
		this.textStoreGemBonusNumber4.text = ((int)arrayProductInfo[4].AmountExtra).ToString();
		this.textStoreGemPrice0.text = string.Format("¥{0:F2}", arrayProductInfo[0].TotalFee);
		this.textStoreGemPrice1.text = string.Format("¥{0:F2}", arrayProductInfo[1].TotalFee);
		this.textStoreGemPrice2.text = string.Format("¥{0:F2}", arrayProductInfo[2].TotalFee);
		this.textStoreGemPrice3.text = string.Format("¥{0:F2}", arrayProductInfo[3].TotalFee);
		this.textStoreGemPrice4.text = string.Format("¥{0:F2}", arrayProductInfo[4].TotalFee);
		// Pausing happens only after the store is shown, so a failed request leaves the time scale
		// untouched.
		this.timeScaleOldKnightManage = UnityEngine.Time.timeScale;
		UnityEngine.Time.timeScale = 0f;
		yield break;
	}

	private IEnumerator CoroutineAdDisplayTimeCheckGem()
	{
		yield return null;
		yield break;
	}

	/// <summary>
	/// Mirrors the gold store close, including the needGobackStore return to knight management.
	/// </summary>
	public void ON_CLICK_STORE_GEM_CLOSE()
	{
		this.storeGemRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_STORE_GEM_CLOSE));
		UnityEngine.Time.timeScale = ((this.timeScaleOldKnightManage >= 1f) ? this.timeScaleOldKnightManage : 1f);
		base.StopCoroutine("CoroutineAdDisplayTimeCheckGem");
		if (this.needGobackStore)
		{
			this.needGobackStore = false;
			this.ON_CLICK_KNIGHT_MANAGE();
		}
	}

	/// <summary>
	/// A completed store ad adds the free gem amount, saves, and updates the gem and gold labels in
	/// both stores. It also records the ad display time and logs "AD_Played" with how 3. An
	/// incomplete ad changes nothing.
	/// </summary>
	public void CallbackAdsFinishedStore(bool isComplete)
	{
		if (isComplete)
		{
			N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
			N5Application.Static.Save();
			this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGemHaveGem);
			this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGemHaveGold);
			this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGoldHaveGem);
			this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGoldHaveGold);
			this.EVENT_REFRESH_UI();
			base.StartCoroutine("CoroutineEffectAddGem", N5Config.Static.storeGemNumberProductFree);
			N5Application.Static.saveData.SaveADDisplayTime();
			this.buttonClearWatchAd.interactable = false;
			UnityEngine.Analytics.Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
			{
				{
					"how",
					3
				}
			});
		}
	}

	/// <summary>
	/// Same reward as the store ad, but it records no ad display time and logs how 4.
	/// </summary>
	public void CallbackAdsFinishedClear(bool isComplete)
	{
		if (isComplete)
		{
			N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
			N5Application.Static.Save();
			this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGemHaveGem);
			this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGemHaveGold);
			this.SetDigitWithScaling((long)N5Inven.Static.haveGem, this.textStoreGoldHaveGem);
			this.SetDigitWithScaling(N5Inven.Static.haveGold, this.textStoreGoldHaveGold);
			this.EVENT_REFRESH_UI();
			base.StartCoroutine("CoroutineEffectAddGem", N5Config.Static.storeGemNumberProductFree);
			this.buttonClearWatchAd.interactable = false;
			UnityEngine.Analytics.Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
			{
				{
					"how",
					4
				}
			});
		}
	}

	public void ON_CLICK_STORE_GEM_FREE()
	{
		LsAdHelper.Static.PlayAds(new Action<bool>(this.CallbackAdsFinishedStore));
	}

	/// <summary>
	/// The purchase coroutine is started on N5GameServerIf, so it runs on that object. The same
	/// applies to packages 1 to 4 below.
	/// </summary>
	public void ON_CLICK_STORE_GEM_BUY0()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineBuyStoreGem(0));
	}

	public void ON_CLICK_STORE_GEM_BUY1()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineBuyStoreGem(1));
	}

	public void ON_CLICK_STORE_GEM_BUY2()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineBuyStoreGem(2));
	}

	public void ON_CLICK_STORE_GEM_BUY3()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineBuyStoreGem(3));
	}

	public void ON_CLICK_STORE_GEM_BUY4()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE), N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH), null);
			return;
		}
		N5GameServerIf.Static.StartCoroutine(N5GameServerIf.Static.CoroutineBuyStoreGem(4));
	}

	/// <summary>
	/// Uses realtimeSinceStartup, so the 10 second wait still elapses while timeScale is 0. It then
	/// hides the gem store front layer.
	/// </summary>
	private IEnumerator CoroutineDeactiveStoreGemFrontLayer()
	{
		float timeStart = UnityEngine.Time.realtimeSinceStartup;
		while (UnityEngine.Time.realtimeSinceStartup - timeStart < 10f)
		{
			yield return null;
		}
		this.objectStoreGemFrontLayer.SetActive(false);
		yield break;
	}

	public void ON_CLICK_EXIT_CONFIRM()
	{
		UnityEngine.Debug.Log("Application Quitted..");
		Application.Quit();
	}

	public void ON_CLICK_EXIT_CANCEL()
	{
		this.EnableExitPopup(false);
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so while timeScale is 0 the three buttons stay disabled
	/// until the scale is raised.
	/// </summary>
	private IEnumerator CoroutineDisableBackupButton()
	{
		this.buttonDatabakcup.interactable = false;
		this.buttonDataRestore.interactable = false;
		this.buttonSettingClose.interactable = false;
		yield return new WaitForSeconds(5f);
		this.buttonDatabakcup.interactable = true;
		this.buttonDataRestore.interactable = true;
		this.buttonSettingClose.interactable = true;
		yield break;
	}

	/// <summary>
	/// When signed in, it backs up at once. Otherwise it starts a sign-in and shows a message
	/// popup. The buttons are locked in both cases.
	/// </summary>
	public void ON_CLICK_SETTING_BACKUP()
	{
		if (LsGPGS.Static.isLogined)
		{
			N5Application.Static.BackupToCloud();
		}
		else
		{
			base.StartCoroutine(this.Signin());
			this.backupMessageRoot.SetActive(true);
			N5SceneManager.Static.RegisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_CLOSE));
			this.textBackupMessage.text = N5Data.Static.GetString(10120);
		}
		base.StartCoroutine("CoroutineDisableBackupButton");
	}

	/// <summary>
	/// Shows the restore warning and makes its cancel the registered close action in place of the
	/// backup message close.
	/// </summary>
	public void ON_CLICK_SETTING_RESTORE()
	{
		this.backupWarnRoot.SetActive(true);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_CLOSE));
		N5SceneManager.Static.RegisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_WARN_CANCEL));
	}

	public void ON_CLICK_SETTING_BACKUP_CLOSE()
	{
		this.backupMessageRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_CLOSE));
	}

	/// <summary>
	/// Restores only when signed in. Otherwise it starts a sign-in, and the user must confirm again
	/// after signing in.
	/// </summary>
	public void ON_CLICK_SETTING_BACKUP_WARN_OK()
	{
		if (LsGPGS.Static.isLogined)
		{
			N5Application.Static.RestoreFromCloud();
		}
		else
		{
			base.StartCoroutine(this.Signin());
		}
		base.StartCoroutine("CoroutineDisableBackupButton");
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_WARN_CANCEL));
		this.backupWarnRoot.SetActive(false);
	}

	public void ON_CLICK_SETTING_BACKUP_WARN_CANCEL()
	{
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_SETTING_BACKUP_WARN_CANCEL));
		this.backupWarnRoot.SetActive(false);
	}

	/// <summary>
	/// Opens the event page, then closes the popup through its own close handler.
	/// </summary>
	public void ON_CLICK_GOTO_EVENT_PAGE()
	{
		N5Data.Static.GotoEventPage();
		this.ON_CLICK_GOTO_EVENT_PAGE_CLOSE();
	}

	public void ON_CLICK_GOTO_EVENT_PAGE_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_GOTO_EVENT_PAGE_CLOSE));
		this.eventPopupRoot.SetActive(false);
	}

	public void ON_CLICK_GOTO_CROSS_PAGE()
	{
		N5Data.Static.GotoCrossPage();
	}

	public void ON_CLICK_NEW_ARRIVE_NO_POPUP24(bool isActive)
	{
	}

	public void ON_CLICK_NEW_ARRIVE_CLOSE()
	{
	}

	public void ON_CLICK_MESSAGE_BOX_OK_CLOSE()
	{
		this.objectMesssageOK.SetActive(false);
		N5SceneManager.Static.UnregisterClose(new Action(this.ON_CLICK_MESSAGE_BOX_OK_CLOSE));
	}
}
