/*
 * Fills achievement progress bars from AchievementManager. Awake gathers every AchievementItem
 * under this object, inactive ones included. Each OnEnable sets each bar's maximum from the
 * achievement's activation value and its current value from the first tracked property.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnenor.MazeMilitia.Gameplaycode;
using Assets.Script.AchievementManagers;

public class AchivementsValueSet : MonoBehaviour
{

    public List<AchievementItem> achievementItems = new List<AchievementItem>();

    public void SetAchivementValue(string achievementItemName ,int value)
    {
        // A probe row that carries only the name; since AchievementItem.Equals compares names,
        // IndexOf returns the matching list entry.
        AchievementItem achievementItem = new AchievementItem();
        achievementItem.achivementName = achievementItemName;

        int index = achievementItems.IndexOf(achievementItem);

        AchievementItem item = achievementItems[index];

        // Clamped to the slider range: with maxValue 10, a value of 14 shows "10/10" and -3 shows
        // "0/10".
        int valueToSet = (int)Mathf.Clamp(value, 0, item.achivementSlider.maxValue);

        item.achivementSlider.value = valueToSet;

        item.achivementValue.text = valueToSet + "/" + item.achivementSlider.maxValue;

    }

    void Awake()
    {
        achievementItems = Utility.GetListOfArray(GetComponentsInChildren<AchievementItem>(true));

    }

    void OnEnable()
    {
        for (int i = 0; i < achievementItems.Count; i++)
        {
            Achievement achievement = AchievementManager.Instance.GetAchievementOfName(achievementItems[i].achivementName);

            List<Property> properties = AchievementManager.Instance.GetAchievementProperties(achievementItems[i].achivementName);

            // Rows with no properties keep whatever slider state they had before.
            if (properties != null && properties.Count > 0)
            {
                Property property = properties[0];

                int index = achievement.APropertyNames.IndexOf(new AchievementAttachedPropertyInfo() { PName = property.PName });

                // The maximum must be set before SetAchivementValue runs, because that method
                // clamps against it.
                achievementItems[i].achivementSlider.maxValue = achievement.APropertyNames[index].PActivationValue;

                SetAchivementValue(achievementItems[i].achivementName, property.PValue);
            }


        }
    }
}
