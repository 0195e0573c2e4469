/*
 * Applies a player's pro pack state. With the pack on, listed replacement objects are shown and
 * removable objects hidden, and with it off the reverse. On the local player it also sets kevlar
 * health to 100 or 0 and adds or removes the Landmine layer on both player cameras. Every change
 * passes through PropackStatusChanged, which stores the flag, broadcasts it through the Mediator
 * when local, and reapplies the effect. The local state is read from the saved profile in
 * CheckPropackStatus, scheduled by Initialization; remote copies get theirs through
 * ReceivePropackStatus.
 */
using torrelio.ui.mazemilitia;
using Ixnenor.MazeMilitia.FbResources;

using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PropackEffector : MonoBehaviour, IPropackEffectParticipant, IPlayerParticipant
    {
        [SerializeField]
        private bool _isAi;
        /// <summary>
        /// Raised with true when the Landmine layer is added to the cameras and false when it is
        /// removed. Only the local player raises it.
        /// </summary>
        public System.Action<bool> landmineVisibilityChanged;

        void OnLandmineVisibilityChanged(bool landmineVisible)
        {
            if (landmineVisibilityChanged != null)
                landmineVisibilityChanged(landmineVisible);
        }
     
        private bool _isPropackPurchased = false;
        public bool IsProPackAvailable() { return _isPropackPurchased; }

        public PlayerManager player;


        public void PropackPurchased()
        {
            PropackStatusChanged(true);
        }


        /// <summary>
        /// On a remote copy IsLocalPlayer is false, so a received status is applied without being
        /// sent again.
        /// </summary>
        public void PropackStatusChanged(bool isEnabled)
        {
            _isPropackPurchased = isEnabled;

            if (IsLocalPlayer())
            {
                DebugHelper.Log("save Propack info : " + gameObject.name);
                SendPropackStatus(isEnabled);
            }

            ManagePropackEffect();
        }


        public void OnPropackTimerStart()
        {
            PropackStatusChanged(true);
        }


        public void OnPropackTimerStop()
        {
            // The off transition is skipped when the pack was purchased, so a purchase keeps the
            // effect after the timer ends.
            if (!torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
            {
                PropackStatusChanged(false);
            }
        }


        public void SendPropackStatus(bool enabled)
        {
            Mediator.SendPropackStatus(enabled);
        }


        public void SendPropackStatusAgain()
        {
            // Resends true if the profile shows the pack either purchased or activated.
            SendPropackStatus(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased || torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasProPackActivated);
        }


        public void ReceivePropackStatus(bool enabled)
        {
            DebugHelper.Log("Receiving Propack Availability : " + gameObject.name);
            PropackStatusChanged(enabled);
        }
       
        public PropackEffectorMediator Mediator { get; set; }

        public List<GameObject> propackReplacementObjects = new List<GameObject>();
        public List<GameObject> propackRemovableObjects = new List<GameObject>();

        public bool IsAI
        {
            get { return _isAi; }
            set { _isAi = value; }
        }

        public bool IsLocalPlayer()
        {
            // Ownership is decided by the Mediator, not by this component.
            return Mediator.IsLocalPlayer();
        }


        public void Initialization()
        {
            this.InvokeAction(CheckPropackStatus, 3f);
        }

        void EnableLandmineVisibility(bool enable)
        {
            if (enable)
            {
                AddLayerToPlayerVisibility("Landmine");
                OnLandmineVisibilityChanged(true);
            }
            else
            {
                RemoveLayerFromPlayerVisibility("Landmine");
                OnLandmineVisibilityChanged(false);
            }
        }


        void AddLayerToPlayerVisibility(string layerName)
        {
            player.fpsCamera.playerCamera.cullingMask = Utility.AddLayerToMask(player.fpsCamera.playerCamera.cullingMask, layerName);
            player.thirdPersonCamera.playerCamera.cullingMask = Utility.AddLayerToMask(player.thirdPersonCamera.playerCamera.cullingMask, layerName);
        }


        void RemoveLayerFromPlayerVisibility(string layerName)
        {
            // Looks up the PlayerManager on this GameObject instead of using the player field.
            PlayerManager pm = GetComponent<PlayerManager>();
            pm.fpsCamera.playerCamera.cullingMask = Utility.RemoveLayerFromMask(pm.fpsCamera.playerCamera.cullingMask, layerName);
            pm.thirdPersonCamera.playerCamera.cullingMask = Utility.RemoveLayerFromMask(pm.thirdPersonCamera.playerCamera.cullingMask, layerName);
        }


        void ManagePropackEffect()
        {
            if (IsProPackAvailable())
            {
                EnablePropackReplacements(true);
                EnablePropackRemovableObjects(false);
            }
            else
            {
                EnablePropackReplacements(false);
                EnablePropackRemovableObjects(true);
            }


            // Kevlar health and landmine visibility change only on the local player; remote copies
            // only toggle the object lists.
            if (IsLocalPlayer())
            {
                player.playerHealth.SetKevlarHealth((byte)(IsProPackAvailable() ? 100 : 0));
                EnableLandmineVisibility(IsProPackAvailable());
            }
        }

        void EnablePropackReplacements(bool isEnable)
        {
            for (int i = 0; i < propackReplacementObjects.Count; i++)
            {
                propackReplacementObjects[i].SetActive(isEnable);
            }
        }


        void EnablePropackRemovableObjects(bool isEnable)
        {
            for (int i = 0; i < propackRemovableObjects.Count; i++)
            {
                propackRemovableObjects[i].SetActive(isEnable);
            }
        }


        void CheckPropackStatus()
        {
            if (IsLocalPlayer())
            {
                _isPropackPurchased = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasProPackActivated
                    || torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased;
                // Only a positive status is broadcast. When neither profile flag is set, nothing
                // is sent, but the local effect is still applied in its off state.
                if (_isPropackPurchased)
                {
                    SendPropackStatus(_isPropackPurchased);
                }
                ManagePropackEffect();
            }
        }


        void Awake()
        {
            // Creates the mediator that every Mediator call in this class relies on.
            PropackEffectorMediator.CreateInstance(this);
        }
    }
}
