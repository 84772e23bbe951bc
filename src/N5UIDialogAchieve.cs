/*
 * Lists the stage or level achievements, depending on which toggle is on, and rebuilds that list
 * when a toggle changes or the refresh event arrives. CoroutineInitialize destroys the old rows,
 * gathers the entries of the chosen type from the achievement table, and sorts them by progress.
 * It then instantiates a row per entry and marks each row as completed or still in progress. A
 * completed row is one the stored server progress already covers, and an in-progress row is told
 * whether the current value reaches the entry's target. IsThereReward applies the same test
 * without building rows, and Close hides the dialog and unregisters it from the scene manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class N5UIDialogAchieve : MonoBehaviour
{
    public Sprite                       spriteGem;
    public Sprite                       spriteGold;
    public Text                         textTapStage;
    public Text                         textTapLevel;

    public Color                        colorTabActive;
    public ScrollRect                   scrollRect;

    public N5UIListItemAchieve          listItemTemplete;
    public Transform                    transformContent;

    public Button                       buttonClose;
    public Toggle                       toggleStage;
    public Toggle                       toggleLevel;

    List<N5UIListItemAchieve>           listAchieve             = new List<N5UIListItemAchieve>();

    //---------------------------------------------

    void Awake()
    {
        buttonClose.onClick.AddListener(() =>
        {
            Close();
        }
        );

        toggleStage.onValueChanged.AddListener((bool isOn) =>
        {
            // Stopping the coroutine before starting it again keeps just one rebuild running when
            // toggles and the refresh event fire close together.
            StopCoroutine("CoroutineInitialize");
            StartCoroutine("CoroutineInitialize");
        }
        );

        toggleLevel.onValueChanged.AddListener((bool isOn) =>
        {
            StopCoroutine("CoroutineInitialize");
            StartCoroutine("CoroutineInitialize");
        }
        );

        LsEventListener.AddListener(N5EventMessage.EVENT_UI_DIALOG_ACHIEVE_REFRESH, this);        
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    //-------------------

    void EVENT_UI_DIALOG_ACHIEVE_REFRESH()
    {
        StopCoroutine("CoroutineInitialize");
        StartCoroutine("CoroutineInitialize");
    }

    //-------------------

    public static bool IsThereReward(N5CSVParserAchieve.Type inType)
    {
        int progress, value;

        if(inType == N5CSVParserAchieve.Type.level)
        {
            progress = N5GameServerIf.Static.userInfoReceived.AchievementLevel;
            value    = N5Inven.Static.princessLevel;
        }
        else
        {
            progress = N5GameServerIf.Static.userInfoReceived.AchievementStage;
            value    = N5Inven.Static.waveRecent;
        }

        Dictionary<int, N5CSVParserAchieve.Data> tableAchieve = N5Data.Static.GetAchieveTable();
        List<N5CSVParserAchieve.Data> achieveList = new List<N5CSVParserAchieve.Data>();

        foreach(int key in tableAchieve.Keys)
        {
            if(tableAchieve[key].type == inType)
            {
                achieveList.Add(tableAchieve[key]);
            }
        }

        achieveList.Sort((N5CSVParserAchieve.Data left, N5CSVParserAchieve.Data right) =>
        {
            return (left.progress < right.progress) ? -1 : 1;
        }
        );

        foreach(N5CSVParserAchieve.Data aAchieve in achieveList)
        {
            if(progress < aAchieve.progress && value >= aAchieve.value)
            {
                return true;
            }
        }

        return false;
    }

    Sprite GetRewardSprite(Reward_Type inType, int rewardValue)
    {
        Sprite retSprite = null;

        if(inType == Reward_Type.GEM)
        {
            retSprite = spriteGem;
        }
        else if(inType == Reward_Type.GOLD)
        {
            retSprite = spriteGold;
        }
        else
        {
            // Any reward type other than gem or gold is shown as a knight icon, loaded from
            // Resources under Sprites/knight by the icon name the knight table holds for
            // rewardValue.
            retSprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(rewardValue));
        }

        return retSprite;
    }


    public void Close()
    {
        gameObject.SetActive(false);

        // Removes this Close method from the scene manager's close registrations, so a later close
        // request from there does not call it again.
        N5SceneManager.Static.UnregisterClose(Close);
    }

    public IEnumerator CoroutineInitialize()
    {
        N5CSVParserAchieve.Type  inType;
        int curProgress, curValue;

        List<N5UIListItemAchieve>.Enumerator enumerator = listAchieve.GetEnumerator();

        while(enumerator.MoveNext())
        {
            N5UIListItemAchieve aListItem = enumerator.Current;

            // Old items are set aside inactive, out of the list's content, and destroyed.
            aListItem.transform.parent = null;
            aListItem.gameObject.transform.parent = transform;
            aListItem.gameObject.SetActive(false);            
            Destroy(aListItem.gameObject);
        }

        listAchieve.Clear();

        int posIndex = N5UIContentPositioner.ConstListIndexPadd;
        int indexClear = 0;

        if(toggleStage.isOn)
        {
            inType = N5CSVParserAchieve.Type.stage;
            curProgress = N5GameServerIf.Static.userInfoReceived.AchievementStage;
            curValue = N5Inven.Static.waveRecent;
        }
        else
        {
            inType = N5CSVParserAchieve.Type.level;
            curProgress = N5GameServerIf.Static.userInfoReceived.AchievementLevel;
            curValue    = N5Inven.Static.princessLevel;
        }

        // Destroy takes effect only at the end of the frame, so waiting one frame keeps the old
        // rows from sharing the content with the new ones.
        yield return null;

        Dictionary<int, N5CSVParserAchieve.Data> tableAchieve = N5Data.Static.GetAchieveTable();
        List<N5CSVParserAchieve.Data> achieveList = new List<N5CSVParserAchieve.Data>();
        
        foreach(int key in tableAchieve.Keys)
        {
            if(tableAchieve[key].type != inType)
            {
                continue;
            }

            achieveList.Add(tableAchieve[key]);
        }

        achieveList.Sort((N5CSVParserAchieve.Data left, N5CSVParserAchieve.Data right) =>
        {
            return (left.progress < right.progress) ? -1 : 1;
        }
        );

        foreach(N5CSVParserAchieve.Data aAchieve in achieveList)
        {
            N5UIListItemAchieve listItem = Instantiate(listItemTemplete.gameObject).GetComponent<N5UIListItemAchieve>();

            listItem.gameObject.SetActive(true);

            // The transform.parent setter keeps the world pose, so the local rotation, scale and
            // position are reset after the copy is parented to the content.
            listItem.transform.parent = null;
            listItem.transform.parent = transformContent;
            listItem.transform.localRotation = Quaternion.identity;
            listItem.transform.localScale = Vector3.one;
            listItem.transform.localPosition = Vector3.zero;

            listItem.textContent.text = LsUtil.StringFormat(aAchieve.desc, aAchieve.value);

            // Entries up to the stored progress count as claimed. Any other entry is told whether
            // the current value already meets its target, which is the same condition
            // IsThereReward checks.
            if(curProgress >= aAchieve.progress)
            {
                ++indexClear;
                listItem.SetComplete();
            }
            else
            {
                listItem.SetProgress(curValue >= aAchieve.value);
            }

            listItem.achieveData            = aAchieve;
            // Row positions start at the positioner's padding constant and rise by one per row in
            // sorted order.
            listItem.posIndexInList         = posIndex++;            

            listAchieve.Add(listItem);
        }

        // Cleared entries come first in the sorted list, so indexClear is the index of the first
        // uncleared one. With stored progress 3 and entries at progress 1 to 5, it is 3.
        N5UIContentPositioner.FocusScrollPosition(scrollRect, indexClear);
    }
}
