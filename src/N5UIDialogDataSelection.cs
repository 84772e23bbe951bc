/*
 * Lets the player choose between the server's saved progress and the local one, shown side by
 * side. Initialize fills the server column from a UserInfo and the local column from N5Inven.
 * Either button records the choice in useServerData and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using RalreVio;

public class N5UIDialogDataSelection : MonoBehaviour {


	[HideInInspector]
	public bool					useServerData = false;

	public Text					textServerLevel;
	public Text					textServerStage;
	public Text					textServerGem;
	public Text					textServerGold;
	public Text					textServerPower;
	public Text					textServerDate;

	public Text					textCurrentLevel;
	public Text					textCurrentStage;
	public Text					textCurrentGem;
	public Text					textCurrentGold;
	public Text					textCurrentPower;
	public Text					textCurrentDate;

	public Button					buttonServer;
	public Button					buttonCurrent;

	void Awake() {
		buttonServer.onClick.AddListener ( () =>{ 
			useServerData = true;

			gameObject.SetActive( false );
		});
		buttonCurrent.onClick.AddListener ( () => {
			useServerData = false;

			gameObject.SetActive( false );
		});
	}

	// Result
	public void Initialize(UserInfo userInfo, DateTime server, DateTime local) {
		textServerLevel.text = userInfo.Level.ToString();
		textServerStage.text = userInfo.RecentWave.ToString();
		textServerGem.text = userInfo.Gem.ToString();
		textServerGold.text = userInfo.Gold.ToString();
		textServerDate.text = server.ToShortDateString();
		// Power is the sum of each owned knight's table power. The server column uses the knight
		// IDs in HaveKnight, and the local column below uses each inventory unit's tableID.
		int power = 0;
		foreach( int idx in userInfo.HaveKnight ) {
			power += N5Data.Static.GetPowerFromKnightTable( idx );
		}
		textServerPower.text = power.ToString();

		textCurrentLevel.text = N5Inven.Static.princessLevel.ToString();
		textCurrentStage.text = N5Inven.Static.waveRecent.ToString();
		textCurrentGem.text = N5Inven.Static.haveGem.ToString();
		textCurrentGold.text = N5Inven.Static.haveGold.ToString();
		// A MinValue local date is shown as blank text.
		textCurrentDate.text = local == DateTime.MinValue ? string.Empty : local.ToShortDateString();
		power = 0;
		foreach( N5Inven.Unit unit in N5Inven.Static.GetUnitList() ) {
			power += N5Data.Static.GetPowerFromKnightTable( unit.tableID );
		}
		textCurrentPower.text = power.ToString();
	}
}
