/*
 * Grants a daily bonus that grows on consecutive days, keeping its level, last date and pending
 * coins in PlayerPrefs. CheckDailyCoins acts only once a save game exists: on a new day it
 * switches to the DailyCoins screen and fills its labels. GetCoinsToAdd and ResetCoinsToAdd let
 * other code read and clear the pending sum.
 */
using UnityEngine;
using System;
using System.Globalization;

public class BFGUIDailyCoins : MonoBehaviour {

    private const string itsNameLevel = "DailyCoinsLevel";
    private const string itsNameLastDate = "DailyCoinsDate";
    private const string itsNameCoinsToAdd = "DailyCoinsToAdd";

    public static BFGameController.GameMode itsNextGameMode = BFGameController.GameMode.Main;

    public UILabel itsLabel1Text;
    public UILabel itsLabel1;
    public UILabel itsLabel2;
    public UILabel itsLabel3;
    public void CheckDailyCoins()
    {
        // Dates are stored as integers made of year, month and day digits, so a later day compares
        // greater. The first call only records today, so it grants no bonus.
        int aDate = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
        int aLevel = PlayerPrefs.GetInt(itsNameLevel, 1);
        int aLastDate = PlayerPrefs.GetInt(itsNameLastDate, 0);
        if (aLastDate == 0)
        {
            aLastDate = aDate;
            PlayerPrefs.SetInt(itsNameLastDate, aLastDate);
        }

        if (KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame())
        {    
            if (aDate > aLastDate)
            {
                int aCoinsToAdd = PlayerPrefs.GetInt(itsNameCoinsToAdd, 0);

                BFGameController.SetGameMode(BFGameController.GameMode.DailyCoins);

                DateTime aLastDateTime;
                // A gap of more than one day, or a stored date that cannot be parsed, resets the
                // streak to level 1.
                bool aNextDay = DateTime.TryParseExact(aLastDate.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out aLastDateTime)
                    && aLastDateTime.AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) == aDate.ToString();
                if (!aNextDay)
                {
                    aLevel = 1;
                }
                // Rewards are the level times 100, capped at level 5. A stored level 3 on a
                // consecutive day shows +200, +300 and +400, adds 300 and stores 4; at level 5 all
                // three labels show +500.
                itsLabel1Text.gameObject.SetActive(aLevel > 1);
                if (aLevel >= 5)
                {
                    itsLabel1.text = string.Format("+{0} #", Mathf.Clamp(aLevel, 0, 5) * 100);
                }
                else if (aLevel > 1)
                {
                    itsLabel1.text = string.Format("+{0} #", Mathf.Clamp(aLevel - 1, 0, 5) * 100);
                }
                else
                {
                    itsLabel1.text = string.Empty;
                }
                itsLabel2.text = string.Format("+{0} #", Mathf.Clamp(aLevel, 0, 5) * 100);
                itsLabel3.text = string.Format("+{0} #", Mathf.Clamp(aLevel + 1, 0, 5) * 100);

                int aCoinsAdded = Mathf.Clamp(aLevel, 0, 5) * 100;
                aCoinsToAdd += aCoinsAdded;
                aLevel++;
                aLevel = Mathf.Clamp(aLevel, 0, 5);

                PlayerPrefs.SetInt(itsNameLevel, aLevel);

                string aTitle = "PLAY BlackFist";
                string aMessage = "Play blackfist to get your daily reward!";

                // Replaces any earlier reminder with one scheduled 86400 seconds, one day, ahead.
                int aNotificationID = PlayerPrefs.GetInt("DailyCoinsNotificationID", -1);
                if (aNotificationID != -1)
                {
                    EtceteraAndroid.cancelNotification(aNotificationID);
                }


                int aIDNew = EtceteraAndroid.scheduleNotification(86400, aTitle, aMessage, aTitle, string.Empty);
                PlayerPrefs.SetInt("DailyCoinsNotificationID", aIDNew);

                PlayerPrefs.SetInt(itsNameCoinsToAdd, aCoinsToAdd);
            }
            // Today is stored on every call that has a save game, so a second call on the same day
            // grants nothing.
            PlayerPrefs.SetInt(itsNameLastDate, aDate);
        }


    }

    public static int GetCoinsToAdd()
    {
        return PlayerPrefs.GetInt(itsNameCoinsToAdd, 0);
    }

    public static void ResetCoinsToAdd()
    {
        PlayerPrefs.SetInt(itsNameCoinsToAdd, 0);
    }
}
