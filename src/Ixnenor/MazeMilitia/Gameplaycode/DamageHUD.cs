/*
 * Shows fading arrows around centerPivot that point toward sources that recently damaged the
 * player. DamageTaken refreshes the matching entry in attackers or adds a pooled arrow, then
 * activates the HUD. Each frame ShowHud turns the arrows toward their sources, fades them and
 * shrinks them back to normal size, and returns spent ones to the "Bullet" pool. When no entries
 * are left, the HUD deactivates itself.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    public class DamageHUD : MonobehaviorBase
    {
        public RectTransform centerPivot;
        public Sprite damageArrow;
        public GameObject referenceImage;
        public List<Attacker> attackers = new List<Attacker>();
        public float damageArrowOffset = -135f;
        public float damageArrowDuration = 1f;
        public float scalefactor = 1.2f;
        public float scalebackSpeed = 1.2f;

        private Transform _playerTransform;
        private Vector3 eulerAngles;
        private Vector3 localScale;
        private Color _tempColor;
        private Attacker _tempAttacker1;
        private bool _isAddingAttacker;
        private Transform _tempTransform;
        private Color _tempColor2;
        private Attacker tempAttacker;

        private void Awake()
        {
            // The hierarchy's root stands for the player that the arrow angles are measured from.
            _playerTransform = myTransform.root;
        }
        private void Update()
        {
            // Update neither draws nor hides the HUD while DamageTaken is adding an entry.
            if (!_isAddingAttacker)
            {
                if (attackers.Count > 0) ShowHud();
                else if (gameObject.activeInHierarchy) gameObject.SetActive(false);
            }
        }


        private void ShowHud()
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                _tempAttacker1 = attackers[i];
                // A faded arrow, or one whose source has been destroyed, is removed and the loop
                // stops. So at most one arrow is removed per frame, and the arrows after it wait
                // until the next frame.
                if (_tempAttacker1.image.color.a <= 0.0f || _tempAttacker1.origin == null)
                {
                    DespawnAttackerArrow(_tempAttacker1, i);
                    break;
                }

                _tempAttacker1 = UpdateAttackerArrow(attackers[i]);
            }
        }
        private void DespawnAttackerArrow(Attacker attacker, int index)
        {
            PathologicalGames.PoolManager.Pools["Bullet"].Despawn(attacker.image.transform.parent);
            attackers.RemoveAt(index);
        }

        private Attacker UpdateAttackerArrow(Attacker attacker)
        {
            if (_playerTransform != null && attacker.origin != null)
            {
                eulerAngles = attacker.image.transform.parent.eulerAngles;
                // The arrow takes the horizontal angle to the source relative to the player's
                // facing, plus damageArrowOffset, plus 90 degrees when the source is the player's
                // own root (equal hash codes).
                eulerAngles.z = -Utility.LookAtAngleHorizontal(_playerTransform.position, _playerTransform.forward, attacker.origin.position) + damageArrowOffset + ((attacker.origin.GetHashCode() != _playerTransform.GetHashCode()) ? 0 : 90);
                attacker.image.transform.parent.eulerAngles = eulerAngles;
                _tempColor = attacker.image.color;
                // The fade is linear: with a 1 s duration, alpha is 0.75 at 0.25 s after the hit,
                // and once alpha reaches 0 ShowHud removes the arrow.
                _tempColor.a = (damageArrowDuration - (Time.time - attacker.damageTime)) / damageArrowDuration;
                attacker.image.color = _tempColor;

                localScale = attacker.image.transform.localScale;
                // Eases the scale back toward one each frame, undoing the enlargement to
                // scalefactor that each hit applies.
                localScale = FastImplementations.V3Lerp(localScale, Constants.vector3One, Time.deltaTime * scalebackSpeed);
                attacker.image.transform.localScale = localScale;
            }
            return attacker;
        }

        private void AddAttacker(DamageParameters damageParameters)
        {
            Attacker attacker;
            attacker = new Attacker();
            attacker.origin = damageParameters.originalSource;
            attacker.damageTime = Time.time;
            _tempTransform = PathologicalGames.PoolManager.Pools["Bullet"].Spawn(referenceImage, centerPivot);
            _tempTransform.localPosition = Constants.vector3Zero;
            _tempTransform.localScale = Constants.vector3One;
            attacker.image = _tempTransform.GetChild(0).GetComponent<Image>();
            attacker.image.sprite = damageArrow;
            attacker.image.transform.localScale = Constants.vector3One * scalefactor;
            // Updating once here sets the rotation and full alpha before the arrow is first shown.
            attackers.Add(UpdateAttackerArrow(attacker));
            attacker.image.transform.parent.gameObject.SetActive(true);
        }

        public void DamageTaken(DamageParameters damageParameters)
        {
            if (damageParameters.originalSource != null)
            {
                // IndexOf searches for an entry equal to tempAttacker with this origin, and the
                // result decides between refreshing an existing arrow and adding a new one.
                tempAttacker.origin = damageParameters.originalSource;
                int index = attackers.IndexOf(tempAttacker);
                if (index != -1)
                {
                    //player is existing
                    tempAttacker = attackers[index];
                    // A repeat hit restarts the fade at full alpha and re-enlarges the arrow, then
                    // writes the entry back at the same index.
                    tempAttacker.damageTime = Time.time;
                    _tempColor2 = attackers[index].image.color;
                    _tempColor2.a = 1.0f;
                    tempAttacker.image.color = _tempColor2;
                    tempAttacker.image.transform.localScale = Constants.vector3One * scalefactor;
                    attackers[index] = tempAttacker;
                }
                else
                {
                    //player is new;
                    _isAddingAttacker = true;
                    AddAttacker(damageParameters);
                    _isAddingAttacker = false;
                }
                if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
            }
        }

    }
}
