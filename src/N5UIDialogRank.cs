/*
 * Shows a leaderboard with three tabs (stage, level and power) and lets the player share their own
 * placing. Turning a tab on broadcasts EVENT_UI_DIALOG_RANK with that tab's Type, or shows a
 * network error when the device is offline. CoroutineInitialize then fills the dialog from a
 * RankingInfo array: its first entry is the player's own ranking and the remaining entries become
 * list rows. The share button builds its subject from the active toggle and the player row's rank
 * text, so it relies on CoroutineInitialize having already filled itemPlayerRank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RalreVio;

public class N5UIDialogRank : MonoBehaviour {
	public Sprite				spriteRankIcon01;
	public Sprite				spriteRankIcon02;
	public Sprite				spriteRankIcon03;
	public Color				colorTabActive;
	public N5UIListItemRank		listItemTemplete;
	public Transform			transformContent;
	public Button				buttonClose;
	public Button				buttonShare;
	public Text					textRankValue;
	public Text					textTapStage;
	public Text					textTapLevel;
	public Text					textTapPower;
	public Toggle				togglStage;
	public Toggle				togglLevel;
	public Toggle				togglPower;
	public N5UIListItemRank		itemPlayerRank;
	[HideInInspector]
	public RankingInfo[]		arrayStage;
	public RankingInfo[]		arrayLevel;
	public RankingInfo[]		arrayPower;

	public enum Type {
		STAGE,
		LEVEL,
		POWER,
	};

	/// <summary>
	/// Rows created by the last CoroutineInitialize call. The next call destroys them and empties
	/// the list before building new ones, so rows never pile up across tab switches.
	/// </summary>
	private List<N5UIListItemRank> listItem = new List<N5UIListItemRank>();

	//--------------------------------
	void Awake() {
		buttonClose	.onClick.AddListener(
			() => {
				Close();
			});
		
		buttonShare	.onClick.AddListener(
			() => {
				// Power is the fallback label whenever neither the stage toggle nor the level
				// toggle is on. The string IDs match the tab titles that CoroutineInitialize sets.
				string type = string.Empty;
				if( togglStage.isOn ) {
					type = N5Data.Static.GetString(10189);
				} else
				if( togglLevel.isOn ) {
					type = N5Data.Static.GetString(10131);
				} else {
					type = N5Data.Static.GetString(10072);
				}
				string subject = type + " " + itemPlayerRank.textPlayerRank.text + " 等位 " + N5Data.Static.GetString(10207);
				LsEventListener.Broadcast("EVENT_SHARING_WITH_SHARESCREEN", new N5UIDialogShareScreen.Content(subject , N5GameServerIf.Static.userInfoReceived.NickName));
			});
		togglStage.onValueChanged.AddListener(
			( isOn ) => {
				// onValueChanged also fires for the toggle that is being switched off, so only the
				// newly selected tab sends a request.
				if( !isOn ) return ;
				if( Application.internetReachability == NetworkReachability.NotReachable ) {
					N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE) ,N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
					return ;
				}
				LsEventListener.Broadcast("EVENT_UI_DIALOG_RANK" , Type.STAGE);
			});
		togglLevel.onValueChanged.AddListener(
			( isOn ) => {
				if( !isOn ) return ;
				if( Application.internetReachability == NetworkReachability.NotReachable ) {
					N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE) ,N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
					return ;
				}
				LsEventListener.Broadcast("EVENT_UI_DIALOG_RANK" , Type.LEVEL);
			});
		togglPower.onValueChanged.AddListener(
			( isOn ) => {
				if( !isOn ) return ;
				if( Application.internetReachability == NetworkReachability.NotReachable ) {
					N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE) ,N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
					return ;
				}
				LsEventListener.Broadcast("EVENT_UI_DIALOG_RANK" , Type.POWER);
			});
	}

	//--------------------------------
	public void Close() {
		this.gameObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(Close);
	}

	//--------------------------------
	public void EnableButton(bool inEnable) {
		buttonClose		.interactable = inEnable;
		buttonShare		.interactable = inEnable;
		togglStage		.interactable = inEnable;
		togglLevel		.interactable = inEnable;
		togglPower		.interactable = inEnable;
	}

	//--------------------------------
	public IEnumerator CoroutineInitialize(RankingInfo[] inArray, Type inType) {
		foreach( var old_item in listItem ) {
			Destroy(old_item.gameObject);
		}
		listItem.Clear();

		textTapStage.color = Color.white;
		textTapLevel.color = Color.white;
		textTapPower.color = Color.white;
		if( inType == Type.STAGE ) {
			textTapStage.color = colorTabActive;
			textRankValue.text = N5Data.Static.GetString(10189);
			// Clone makes a new array, so reordering or replacing elements in the caller's array
			// does not reach the stored one.
			arrayStage = (RankingInfo[])inArray.Clone();
		} else if( inType == Type.LEVEL ) {
			textTapLevel.color = colorTabActive;
			textRankValue.text = N5Data.Static.GetString(10131);
			arrayLevel = (RankingInfo[])inArray.Clone();
		} else {
			textTapPower.color = colorTabActive;
			textRankValue.text = N5Data.Static.GetString(10072);
			arrayPower = (RankingInfo[])inArray.Clone();
		}

		// inArray must hold at least one entry and every Rank must parse as an integer, or this
		// throws. Entry 0 is the player's own ranking and is removed before the rest are sorted by
		// ascending rank. For example, ranks 0, 5, 2, 9 give a hidden player row and list rows for
		// 2, 5 and 9.
		List<RankingInfo> list = new List<RankingInfo>(inArray);
		RankingInfo item = list[0];
		list.RemoveAt(0);
		list.Sort(
			(left, right) => {
				return (int.Parse(left.Rank) < int.Parse(right.Rank) ) ? -1 : 1;
		});

		foreach( var list_item in list ) {
			int rank = int.Parse(list_item.Rank);
			// Entries with a rank of 0 or below are left off the list.
			if( rank < 1 ) {
				continue ;
			}
			
			N5UIListItemRank new_item = GameObject.Instantiate(listItemTemplete);
			// Passing false keeps the template's local layout values instead of preserving its
			// world position under the new parent.
			new_item.transform.SetParent(transformContent, false);
			new_item.Initialize(rank, list_item , inType , spriteRankIcon01 , spriteRankIcon02, spriteRankIcon03);
			listItem.Add(new_item);
		}

		int show_count = 0;
		foreach( var list_item in listItem ) {
			list_item.gameObject.SetActive(true);
			show_count++;
		}

		// The player row is filled on the next frame, after the list rows are active.
		yield return null;
		int own_rank = int.Parse(item.Rank);
		if( own_rank > 0 ) {
			itemPlayerRank.gameObject.SetActive(true);
			itemPlayerRank.Initialize(own_rank, item, inType , spriteRankIcon01 , spriteRankIcon02 , spriteRankIcon03);
		} else {
			itemPlayerRank.gameObject.SetActive(false);
		}

		EnableButton(true);
		// Sharing needs a real placing, so the button stays disabled when the player's rank is 0
		// or below, even though EnableButton has just turned it on.
		buttonShare		.interactable = (own_rank > 0);
		yield return null;
	}
}
