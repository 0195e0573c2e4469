/*
 * Keeps a kill feed: each death fills the template row's texts and weapon sprite, then clones it
 * into the container. Disabling the panel destroys every row.
 */
using System;
using UnityEngine;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DeadInformationPanel : MonoBehaviour
    {
        public DeadInformation deadInformationPrefab;
        public Transform containerTransform;

        public void AddDeadEntry(string deadPlayer, string shooterPlayer, string weaponUsed)
        {
            // Entries are skipped while the panel is hidden or when no weapon name is given.
            if (gameObject.activeInHierarchy && !string.IsNullOrEmpty(weaponUsed))
            {
                DebugHelper.Log("Adding Death Entry", GetType().Name);

                // Split(null) splits on whitespace and only the first token is kept, so "Alex
                // Smith" shows as "Alex"; leading whitespace would make that token empty.
                string[] tempShooterString = shooterPlayer.Split(null);

                // The template itself is written to, so each clone carries the values current at
                // the moment it was instantiated.
                deadInformationPrefab.shooterPlayerNameText.text = tempShooterString[0];
                string[] playerDied = deadPlayer.Split(null);
                deadInformationPrefab.victimPlayerNameText.text = playerDied[0];
                deadInformationPrefab.gunUsedByShooteImage.sprite = MainMenuManager.Instance.inGamePlayui.gunStatus.GetGunWhiteImage(weaponUsed);
                // A row is added only when the weapon sprite loaded from "MaskGun/" plus the
                // weapon name is not null.
                if (deadInformationPrefab.gunUsedByShooteImage.sprite != null)
                {
                    Transform t = GameObject.Instantiate(deadInformationPrefab.gameObject, containerTransform, false).transform;
                    // The newest row goes last, below the older ones, and its scale is reset to
                    // Constants.vector3One.
                    t.SetAsLastSibling();
                    t.localScale = Constants.vector3One;
                }
            }
        }

        void ClearList()
        {
            for (int i = 0; i < containerTransform.childCount; ++i)
            {
                // Destroy is deferred until the end of the frame, so childCount stays the same
                // while this loop runs and every child gets visited.
                Destroy(containerTransform.GetChild(i).gameObject);
            }
        }

        void OnDisable()
        {
            ClearList();
        }
    }
}
