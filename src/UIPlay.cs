/*
 * Awake builds its own Text and Image objects, so the panel works without scene wiring. The update
 * methods then read the current battle parameters from DataManager and write them into those
 * widgets.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle screen's player panel: HP, skill, item and booster icons.
/// </summary>
public class UIPlay : MonoBehaviour
{
    public static UIPlay main;
    public Text infoHP_Txt;
    public Image[] skillIcon;
    public Image itemIcon;
    public Text itemQuantity_Txt;
    public Image[] boosterIcon;
    // Until this time the HP display shakes.
    public float infoHPShakeEndTime;

    void Awake()
    {
        main = this;
        infoHP_Txt = new GameObject("infoHP_Txt").AddComponent<Text>();
        skillIcon = new Image[] { new GameObject("skillIcon0").AddComponent<Image>(), new GameObject("skillIcon1").AddComponent<Image>() };
        itemIcon = new GameObject("itemIcon").AddComponent<Image>();
        itemQuantity_Txt = new GameObject("itemQuantity_Txt").AddComponent<Text>();
        boosterIcon = new Image[] { new GameObject("boosterIcon0").AddComponent<Image>(), new GameObject("boosterIcon1").AddComponent<Image>() };
    }

    public void itemQuantityUpdate()
    {
        // Shows the items left: a stock of 5 with 2 used displays 3.
        itemQuantity_Txt.text = (DataManager.characterBattleParameter.ItemStock - DataManager.characterBattleParameter.ItemUsage).ToString();
    }

    public void boosterInfoUpdate()
    {
        for (int i = 0; i < boosterIcon.Length; i++)
        {
            // Only as many icons as there are boosters are shown: with one booster, icon 0 gets
            // its sprite and icon 1 is hidden, and boosters past the second get no icon.
            if (i < DataManager.characterBattleParameter.boosterList.Count)
            {
                boosterIcon[i].sprite = ClientManager.getItemIcon(DataManager.characterBattleParameter.boosterList[i]);
                boosterIcon[i].gameObject.SetActive(true);
            }
            else
            {
                boosterIcon[i].gameObject.SetActive(false);
            }
        }
    }
}
