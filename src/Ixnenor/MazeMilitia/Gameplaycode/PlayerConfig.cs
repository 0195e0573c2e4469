/*
 * Dresses a player model in one of several outfits. An outfit is an entry in accessoriesPerPlayer
 * indexed by a byte id. Applying one hides every child of allAccessories, swaps in the entry's
 * body and helmet materials, then shows the entry's accessories. The local player resolves its id
 * from PlayerUpgradeDataHolder for the equipped or given player name, applies it and sends it
 * through Mediator. Other copies apply ids that arrive through ReceivePlayerAvatarId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using com.ixnenor.mazemilitia;
using torrelio.store.mazemilitia.controllers;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerConfig : MonobehaviorBase, IPlayerConfigParticipant
    {
        /// <summary>
        /// reference to parent transfomr containing all accessories for player.
        /// </summary>
	    public Transform allAccessories;

	    public SkinnedMeshRenderer bodyRenderer;

	    public SkinnedMeshRenderer helmetRenderer;

	    [SerializeField]
        bool _isAi;

	    /// <summary>
	    /// The position in this list is the outfit id, so entry order must match the playerId
	    /// values from the upgrade data.
	    /// </summary>
	    public  List<AccessoriesForPlayer> accessoriesPerPlayer = new List<AccessoriesForPlayer>();

        [Serializable]
		public struct AccessoriesForPlayer
		{
		    public List<Transform> accessories;
            public Material bodyMaterial;
            public Material helmetMaterial;
        }

        /// <summary>
        /// 0xFF is the starting value before any outfit is chosen; the local Initialize paths
        /// replace it.
        /// </summary>
        private byte _currentPlayerOutfit = 0xFF;

        public PlayerConfigMediator Mediator { get; set; }

        public bool IsAI
        {
            get
            {
                return _isAi;
            }
            set
            {
                _isAi = value;
            }
        }

        public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }

        public void Initialize()
        {
            if (IsLocalPlayer())
            {
                // Keeps the playerId of the upgrade record for the equipped player name as the
                // outfit, applies it locally, then sends it.
                _currentPlayerOutfit = PlayerUpgradeDataHolder.Instance.GetPlayerUpgradeDataOf(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.equipedPlayerName).playerId;

                ChangeAccordingToPlayerSelection(_currentPlayerOutfit);

                SendPlayerAvatarId(_currentPlayerOutfit);
            }
        }

        public void Initialize(string playerName)
        {
            if (IsLocalPlayer())
            {
                _currentPlayerOutfit = PlayerUpgradeDataHolder.Instance.GetPlayerUpgradeDataOf(playerName).playerId;

                ChangeAccordingToPlayerSelection(_currentPlayerOutfit);

                SendPlayerAvatarId(_currentPlayerOutfit);
            }
        }

        public void ReceivePlayerAvatarId(byte playerId)
        {
            // Skips the rebuild when the id equals _currentPlayerOutfit; only the local Initialize
            // paths write that field, so on a remote copy it stays 0xFF and each received id is
            // applied.
            if (_currentPlayerOutfit != playerId)
            {
                ChangeAccordingToPlayerSelection(playerId);
            }
        }

        public void SendPlayerAvatarId(byte playerId)
        {
            Mediator.SendPlayerAvatarId(playerId);
        }

        /// <summary>
        /// Resends the stored outfit without reapplying it; does nothing on remote copies.
        /// </summary>
        public void InitializeAgain()
        {
            if (IsLocalPlayer())
            {
                SendPlayerAvatarId(_currentPlayerOutfit);
            }
        }

        /// <summary>
		/// Change according to the player selection
        /// </summary>
        /// <param name="playerId"></param>
		private void ChangeAccordingToPlayerSelection( byte playerId )
		{
			// Disabling first removes the previous outfit's accessories; with an id past the end
			// of the list, the material and accessory steps are skipped and everything stays
			// hidden.
			DisableAllAccessories();
			ChangeMaterial( playerId );
			EnableAccessoriesForPlayer( playerId );
		}

        /// <summary>
		/// Disable all the accessories so that player selection can be made.
        /// </summary>
		private void DisableAllAccessories()
		{
			for ( int i = 0 ; i < allAccessories.childCount ; i++ )
				allAccessories.GetChild( i ).gameObject.SetActive( false );
		}

        /// <summary>
		/// Change the material of body renderer of the player according to the player selection
        /// </summary>
        /// <param name="playerId"></param>
		private void ChangeMaterial( byte playerId )
		{
		    // Bounds check on the byte id: with 3 entries, ids 0 to 2 apply and 3 or more change
		    // nothing. Null renderers or materials are each skipped on their own.
		    if (accessoriesPerPlayer.Count > playerId)
		    {
		        if (bodyRenderer != null)
		        {
		            if (accessoriesPerPlayer[playerId].bodyMaterial != null)
		            {
		                bodyRenderer.material = accessoriesPerPlayer[playerId].bodyMaterial;
		            }
		        }

		        if (helmetRenderer != null)
		        {
		            if (accessoriesPerPlayer[playerId].helmetMaterial != null)
		            {
		                helmetRenderer.material = accessoriesPerPlayer[playerId].helmetMaterial;
		            }
		        }
		    }
		}

        /// <summary>
		/// Enable accessories that has been created for the slected player
        /// </summary>
        /// <param name="playerId"></param>
        private void EnableAccessoriesForPlayer(byte playerId)
		{
			if ( accessoriesPerPlayer.Count > playerId )
            {
                // Each entry needs a non-null accessories list with non-null transforms, since
                // every listed object is activated without checks.
                for (int i = 0; i < accessoriesPerPlayer[playerId].accessories.Count; i++)
                {
                    accessoriesPerPlayer[playerId].accessories[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Registers with PlayerConfigMediator on wake; IsLocalPlayer and every send go through
        /// Mediator.
        /// </summary>
        void Awake()
        {
            PlayerConfigMediator.CreateInstance(this);
        }
    }
}
