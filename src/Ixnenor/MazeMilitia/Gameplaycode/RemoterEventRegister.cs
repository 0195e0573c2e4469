/*
 * Connects a player's remote-bomb weapon to player, round and menu events. The isFPS flag picks
 * which of the two views (remoter or remoterThirdPerson) raises placement and usage events and
 * receives death, respawn and round-end calls, while the other view is kept in step through bomb
 * sync and copied usage counts. Start subscribes everything, and OnDestroy removes those
 * subscriptions. OnEnable and OnDisable turn the player's auto-shoot off and back on around the
 * weapon's active time.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using Gameplaycode;

    public class RemoterEventRegister : WeaponEventsRegister
    {
        public remoter remoter;
        public remoterThirdPerson remoterThirdPerson;
        public PlayerManager player;

        /// <summary>
        /// True when remoter is the active view and false when remoterThirdPerson is.
        /// </summary>
        public bool isFPS;

        public override void Awake()
        {
            base.Awake ();
			// The limit is set here in Awake, so it is in place before Start runs.
			weaponCommonProperties.usageLimit = torrelio.ui.mazemilitia.MainMenuManager.Instance.remoterUsageLimit;
        }

		public override void OnEnable ()
		{
			base.OnEnable ();
			if (player) {
				// This pairs with OnDisable, which turns auto-shoot back on, so auto-shoot stays
				// off only while this component is enabled.
				player.SwitchOnAutoShoot (false);
			}
		}


        void Start()
        {
            // Without a player nothing is subscribed, and none of the handlers below will ever
            // run.
            if (player != null)
            {
                player.playerDied += OnPlayerDied;
                player.playerRespawned += OnPlayerRespawned;

                if (GameManager.Instance)
                {
                    GameManager.Instance.roundLimitReached += OnRoundLimitReached;
                }

                // Only the local player's copy wires placement and usage events, so other players'
                // copies never report to the menu or change the weapon status.
                if (player.playerId.IsLocalPlayer())
                {
                    if (isFPS && remoter)
                    {
                        if (remoterThirdPerson != null)
                        {
                            // Bombs placed through the first-person view are passed to the
                            // third-person listener so both views show the same bombs.
                            remoter.syncRemoteBombs += remoterThirdPerson.OnSyncRemoteBombsListener;
                        }
                        remoter.remoterPlaced += OnRemoterPlaced;
                        remoter.usableCountUsed += OnUsableCountUsed;
				        // The limit is also pushed onto the active view, which keeps its own usage
				        // limit.
				        remoter.usageLimit = torrelio.ui.mazemilitia.MainMenuManager.Instance.remoterUsageLimit;
						
					}
					else if (remoterThirdPerson != null)
					{
                        if (remoter != null)
                        {
                            // The sync direction is reversed here, with the third-person view as
                            // the source.
                            remoterThirdPerson.syncRemoteBombs += remoter.OnSyncRemoteBombsListener;
                        }
                        remoterThirdPerson.remoterPlaced += OnRemoterPlaced;
                        remoterThirdPerson.usableCountUsed += OnUsableCountUsed;
				        remoterThirdPerson.usageLimit = torrelio.ui.mazemilitia.MainMenuManager.Instance.remoterUsageLimit;   
					}
				}
			}
		}

		public override void OnDisable ()
		{
			base.OnDisable ();
			if (player) {
				player.SwitchOnAutoShoot (true);
			}
		}

        /// <summary>
        /// Removes the handlers Start added, so the player and GameManager stop calling into this
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            if (player != null)
            {
                player.playerDied -= OnPlayerDied;
                player.playerRespawned -= OnPlayerRespawned;

                if (GameManager.Instance)
                {
                    GameManager.Instance.roundLimitReached -= OnRoundLimitReached;
                }

                if (player.playerId.IsLocalPlayer())
                {
                    if (remoter)
                    {
                        if (remoterThirdPerson)
                        {
                            remoter.syncRemoteBombs -= remoterThirdPerson.OnSyncRemoteBombsListener;
                        }
                        remoter.remoterPlaced -= OnRemoterPlaced;
                        remoter.usableCountUsed -= OnUsableCountUsed;
                    }
                    if (remoterThirdPerson)
                    {
                        if (remoter)
                        {
                            remoterThirdPerson.syncRemoteBombs -= remoter.OnSyncRemoteBombsListener;
                        }
                        remoterThirdPerson.remoterPlaced -= OnRemoterPlaced;
                        remoterThirdPerson.usableCountUsed -= OnUsableCountUsed;
                    }
                }
            }
        }


        void OnRemoterPlaced()
        {
            // The menu is told which weapon fired by this object's name.
            torrelio.ui.mazemilitia.MainMenuManager.Instance.OnNonLauncherWeaponFired(gameObject.name);

            // Copies the active view's count to the other view. For example, after a second
            // placement in first person, the third-person count also becomes 2.
            if (remoter && remoterThirdPerson)
            {
                if (isFPS)
                {
                    remoterThirdPerson.usageCount = remoter.usageCount;
                }
                else
                {
                    remoter.usageCount = remoterThirdPerson.usageCount;
                }
            }
        }

        void OnUsableCountUsed()
        {
            // Both calls depend on the menu singleton, so they are skipped when it does not exist.
            if (torrelio.ui.mazemilitia.MainMenuManager.Instance != null)
            {
                torrelio.ui.mazemilitia.MainMenuManager.Instance.inGamePlayui.gunStatus.GunStatusClicked();
                torrelio.ui.mazemilitia.MainMenuManager.Instance.HideRemoter();
            }
        }


        void OnPlayerRespawned()
        {
            // Only the active view is reset, and only when both views are assigned.
            if (remoter && remoterThirdPerson)
            {
                if (isFPS)
                {
                    remoter.OnPlayerRespawned();
                }
                else
                {
                    remoterThirdPerson.OnPlayerRespawned();
                }
            }
        }

        void OnRoundLimitReached()
        {
            // As with respawn, the round-end call goes only to the active view chosen by isFPS.
            if (remoter && remoterThirdPerson)
            {
                if (isFPS)
                {
                    remoter.OnRoundLimitCompleted();
                }
                else
                {
                    remoterThirdPerson.OnRoundLimitCompleted();
                }
            }
        }


        void OnPlayerDied()
        {
            if (remoter && remoterThirdPerson)
            {
                if (isFPS)
                {
                    remoter.OnPlayerRespawned();
                }
                else
                {
                    remoterThirdPerson.OnPlayerRespawned();
                }
            }
        }

    }
}
