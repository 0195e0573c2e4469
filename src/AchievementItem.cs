/*
 * One achievement row with its name, slider and value label; equality compares names only, so
 * List.IndexOf finds a row by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AchievementItem : MonoBehaviour,IEquatable<AchievementItem>
{
    public string achivementName;
    public Slider achivementSlider;
    public Text achivementValue;

    public bool Equals(AchievementItem other)
    {
        return other.achivementName == achivementName;
    }
}
