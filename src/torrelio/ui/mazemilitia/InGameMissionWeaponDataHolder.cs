/*
 * Maps weapon names to mission upgrade values filled in through the serialized list, and looks
 * them up by exact name through a singleton set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
namespace torrelio.ui.mazemilitia
{
    [System.Serializable]
    public class MissionDataHolder
    {
        public string weaponName;
        public int missionUpgradeValue;
    }

    public class InGameMissionWeaponDataHolder : MonoBehaviour
    {
        public static InGameMissionWeaponDataHolder Instance;
        public List<MissionDataHolder> missionDataHolderList = new List<MissionDataHolder>();
        void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
        }
        /// <summary>
        /// A linear search that returns the value of the first entry whose name matches exactly; a
        /// name not in the list gives 0.
        /// </summary>
        public int GetWeaponMissionUpgradeValue(string name)
        {
            for(int i = 0;i< missionDataHolderList.Count;i++)
            {
                if(missionDataHolderList[i].weaponName == name)
                {
                   return  missionDataHolderList[i].missionUpgradeValue;  
                }
            }
            return 0;
        }
    }
}
