/*
 * Loads and attaches the gun model for this weapon object when it wakes or is enabled and has no
 * gun yet. The name comes from WeaponCommonProperties.weaponName, or from the GameObject's name
 * when that component is missing. GunPrefabManager creates the instance under this transform,
 * using the FPS variant for FPS characters, and the gun's references are then handed to the
 * weapon.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using MovementEffects;
    using PathologicalGames;
    using UnityEngine;

    public class GunPrefabInstantiator : MonobehaviorBase
    {
        public Vector3 localPosition;
        public CharacterType characterType;
        public GunData gun;
        public bool createLeftHandClip;
        public bool destroyDefaultClip;

        public void ResetGun()
        {
            if (gun == null) SetGun();
        }

        private void ClearGunReferences()
        {
            gun.gunReferences.Clear();
        }

        private void SetGun()
        {
            var gunName = string.Empty;
            //send reference of our gun
            var myWeaponCommonProperties = GetComponent<WeaponCommonProperties>();
            gunName = myWeaponCommonProperties == null ? gameObject.name : myWeaponCommonProperties.weaponName;
            if (!string.IsNullOrEmpty(gunName))
            {
                var gunObject = GunPrefabManager.Instance.GetWeaponOfName(gunName, characterType == CharacterType.FPS, myTransform);
                // If no prefab is found, gun stays null, so the next ResetGun tries again.
                gun = gunObject != null ? gunObject.GetComponent<GunData>() : null;
                if (myWeaponCommonProperties != null && gunObject != null)
                {
                    gun.transform.localRotation = Quaternion.identity;
                    if (characterType == CharacterType.ThirdPerson && createLeftHandClip)
                    {
                        gun.createLeftHandElement = createLeftHandClip;
                        gun.destroyLeftHandElementAfterCloning = destroyDefaultClip;
                        gun.CreateLeftHandClip();
                    }
                    myWeaponCommonProperties.SetReferencesInWeapon(gun.gunReferences);
                    // Third-person guns that get a left-hand clip keep their reference list; all
                    // others have it cleared 3 seconds later.
                    if (!(characterType == CharacterType.ThirdPerson && createLeftHandClip))
                        this.InvokeAction(ClearGunReferences, 3f);
                }
            }
        }

        private void Awake()
        {
            ResetGun();
        }

        private void OnEnable()
        {
            ResetGun();
        }
    }
}
