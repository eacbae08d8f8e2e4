/*
 * Arcade death screen that offers a revival for itsMoneyNeeded coins. On enabling, it fills in
 * time and distance, formats the question and info texts with the price, and shows Yes and No if
 * the player has enough coins, or OK and Buy otherwise. A countdown then reveals one label per
 * second and, after five, switches to DeadArcade.
 */
using UnityEngine;
using System.Collections;

public class BFGUIDeadArcadeReanimate : KGFObject
{
    public UILabel itsLabelTime;
    public UILabel itsLabelDistance;
    public UILabel itsLabelQuestion;
    public UILabel itsLabelInfo;
    public UIButton itsButtonYes;
    public UIButton itsButtonNo;
    public UIButton itsButtonOK;
    public UIButton itsButtonBuy;

    public UISprite itsSpriteCountdown;

    public UILabel[] itsLabelCountdown = new UILabel[5];

    public BFInventory itsInventory;
    public int itsMoneyNeeded = 5000;

    private string itsTextQuestion = string.Empty;
    private string itsTextInfo = string.Empty;

    void OnEnable ()
    {
        int aTime = (int)BFGameController.GetGameTime();
        itsLabelTime.text = string.Format("{0:00}:{1:00}", aTime / 60, aTime % 60);

        itsLabelDistance.text  = string.Format("{0} meters", (int)KGFAccessor.GetObject<BFGameController>().GetDistance());

        itsLabelQuestion.text = string.Format(itsTextQuestion, itsMoneyNeeded);
        itsLabelInfo.text = string.Format(itsTextInfo, itsMoneyNeeded);

        if (itsInventory.GetCoins() >= itsMoneyNeeded)
        {
            itsLabelQuestion.gameObject.SetActive(true);
            itsLabelInfo.gameObject.SetActive(false);
            
            itsButtonBuy.gameObject.SetActive(false);
            itsButtonOK.gameObject.SetActive(false);

            itsButtonYes.gameObject.SetActive(true);
            itsButtonNo.gameObject.SetActive(true);
        }
        else
        {
            itsLabelQuestion.gameObject.SetActive(false);
            itsLabelInfo.gameObject.SetActive(true);

            itsButtonYes.gameObject.SetActive(false);
            itsButtonNo.gameObject.SetActive(false);

            itsButtonOK.gameObject.SetActive(true);
            itsButtonBuy.gameObject.SetActive(true);
        }

        for (int i = 0; i < itsLabelCountdown.Length ;i++)
        {
            itsLabelCountdown[i].gameObject.SetActive(false);
        }
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Keeps the authored label texts as format templates, because OnEnable overwrites the labels;
    /// every enabling formats from these templates, with {0} replaced by the price.
    /// </summary>
    protected override void KGFAwake ()
    {
        itsTextInfo = itsLabelInfo.text;
        itsTextQuestion = itsLabelQuestion.text;
    }


    /// <summary>
    /// Needs at least five countdown labels. Unity stops this coroutine if the object is
    /// deactivated, so leaving the screen cancels the switch to DeadArcade.
    /// </summary>
    IEnumerator Timer()
    {
        for (int i = 0; i < 5; i++)
        {
            itsLabelCountdown[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
        }
        BFGameController.SetGameMode(BFGameController.GameMode.DeadArcade);
    }

    /// <summary>
    /// Spends the price, then saves arcade data through BFSerializer.
    /// </summary>
    public void Pay()
    {
        itsInventory.SpendCoins(itsMoneyNeeded);

        KGFAccessor.GetObject<BFSerializer>().SaveArcade();
    }
}
