/*
 * Reacts to completed achievements: it records each new achievement name once in the saved game
 * data, adds the first reward's amount to a running gift total in PlayerPrefs, and shows or queues
 * an in-game notification. Start wires this class to AchievementManager's completion event and
 * also routes DataManager's property changes into AchievementManager.AssignValue, so both links
 * are made and removed together.
 */
using Assets.Script.AchievementManagers;
using System.Collections.Generic;
using UnityEngine;
using torrelio.ui.mazemilitia;

public class AchievementMediator : MonoBehaviour {

    public void AchievementCompleted(string achievementName, List<Reward> rewards)
    {
        DebugHelper.Log("Achievement completed : " + achievementName);

        // The name is added and the game data saved only on the first completion, so a repeated
        // completion does not duplicate the entry.
        if(!DataManager.Instance.Gamedata.unlockedAchievementsName.Contains(achievementName))
        {
            DataManager.Instance.Gamedata.unlockedAchievementsName.Add(achievementName);
            DataManager.Instance.SaveGameData(false);
        }

        // This runs even for repeats, outside the check above, and expects at least one reward
        // because only rewards[0] is read; for example, a stored 50 plus an Amount of 20 stores
        // 70.
        int giftValue = PlayerPrefs.GetInt("AchivementGift", 0);
        giftValue += rewards[0].Amount;
        PlayerPrefs.SetInt("AchivementGift", giftValue);

 

        // Nothing is shown when the in-game UI is inactive; while _achievementnotification is set,
        // names go into achivementNames instead of opening a new notification.
        if (MainMenuManager.Instance.inGamePlayui.gameObject.activeInHierarchy)
        {
            if(MainMenuManager.Instance.inGamePlayui._achievementnotification)
            {
                MainMenuManager.Instance.inGamePlayui.achivementNames.Add(achievementName);
            }
            else
            {
                MainMenuManager.Instance.inGamePlayui.AchivementOpenNotification(achievementName, "Achievement/", "ACHIEVEMENT UNLOCKED");
            }
            
        }

    }

    /// <summary>
    /// Only the CLANGUN reward name does anything: it adds Amount times multiplier to Gold and
    /// saves, so Amount 10 with multiplier 3 adds 30.
    /// </summary>
    void GiveReward(Reward reward, int multiplier)
    {
        switch(reward.RName)
        {
            case Reward.RewardName.CLANGUN:
                DataManager.Instance.Gamedata.Gold += reward.Amount*multiplier;
                DataManager.Instance.SaveGameData(false);
                break;
        }
    }

    void RegisterMethods()
    {
        //For registering to achievementmanager events
        AchievementManager.Instance.achievementCompleted += AchievementCompleted;
        DataManager.Instance.Gamedata.propertyValueChanged += AchievementManager.Instance.AssignValue;
    }

    void UnregisterMethods()
    {
        //Unregister all the achievementmanager events
        AchievementManager.Instance.achievementCompleted -= AchievementCompleted;
        DataManager.Instance.Gamedata.propertyValueChanged -= AchievementManager.Instance.AssignValue;
    }

    bool started;

    /// <summary>
    /// Registration waits until two end-of-frame yields have passed, so the singletons are first
    /// touched after that, and started marks that the first registration has happened.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        RegisterMethods();
        started = true;
    }

    void OnEnable()
    {
        // The first OnEnable runs before Start, so without this check Start would register a
        // second time and every handler would fire twice.
        if (started)
        {
            RegisterMethods();
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added is a no-op for C# events, so disabling before
        // Start finishes does no harm.
        UnregisterMethods();
    }
}
