/*
 * Common base for every weapon. It carries catalog and shop data, such as prices and supported
 * camera modes, plus virtual Fire, Reload and MissFire hooks that do nothing unless a subclass
 * overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponBase : WeaponSystemBase
    {
        public WeaponType weaponType;
        public string weaponName;
        public float FireRate = 0.1f;
        public RuntimeAnimatorController animationController;
        public List<CameraMode> supportedCameraModes = new List<CameraMode>();
        public float missionPrice;
        public float unlockPrice;
        public bool isUnlockedInMission;
        public bool isCurrentlyBeingUsedInGame;

        public virtual void Fire()
        {
        }

        public virtual void Reload()
        {
        }

        public virtual void MissFire()
        {
        }

        /// <summary>
        /// A direct cast, so asking for a type this weapon is not throws InvalidCastException.
        /// </summary>
        public virtual T GetInstance<T>() where T : WeaponBase
        {
            return (T)this;
        }
    }
}
