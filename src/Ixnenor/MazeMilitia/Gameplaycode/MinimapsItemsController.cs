/*
 * Every checkInterval seconds, shows or hides the assigned player's minimap item. The item shows
 * only when this object is within AllowedDistance of the local player and that player isn't
 * hidden. Distances are compared squared against the cached _sqrAllowedDistance. The check starts
 * two seconds after Start begins, stops on death, and restarts on respawn or game restart.
 */
using UnityEngine;
using System.Collections;

namespace Ixnenor.MazeMilitia.Gameplaycode
{

    /// <summary>
    /// Controls the active states of minimap items according to distance from player.
    /// </summary>
    public class MinimapsItemsController : MonoBehaviour
    {
        public Transform myTransform;

        [SerializeField]
        private PlayerManager _playerManager;

        /// <summary>
        /// Kept in step by Awake and the AllowedDistance setter. Example: a distance of 10 gives
        /// 100, so an object 9 units away (81) shows and one 11 units away (121) hides.
        /// </summary>
        private float _sqrAllowedDistance;

        /// <summary>
        /// Holds the running enumerator so StopCoroutine can stop this exact instance.
        /// </summary>
        private IEnumerator _showItemsOnMinimap;

        public float checkInterval = 1;

        [SerializeField]
        float _allowedDistance = 10;
        public float AllowedDistance
        {
            get
            {
                return _allowedDistance;
            }
            set
            {
                _allowedDistance = value;
                _sqrAllowedDistance = _allowedDistance * _allowedDistance;
            }
        }


        public void OnPlayerDied()
        {
            DisableMinimapItemController();
        }
        public void OnGameRestart()
        {
            StopShowItemsOnMinimap();
            EnableMinimapItemController();
        }
        public void OnPlayerRespawn()
        {
            OnGameRestart();
        }
        #region Functions
        private void OnCameraModeChanged()
        {
        }
        #endregion

        /// <summary>
        /// Each call starts a new coroutine and overwrites the stored reference without stopping an
        /// earlier one, so callers stop first, as OnGameRestart does.
        /// </summary>
        public void StartShowItemsOnMinimap()
        {
            _showItemsOnMinimap = ShowItemsOnMinimap();
            StartCoroutine(_showItemsOnMinimap);
        }

        public void StopShowItemsOnMinimap()
        {
            if (_showItemsOnMinimap != null)
            {
                StopCoroutine(_showItemsOnMinimap);
                _showItemsOnMinimap = null;

            }
        }

        private void EnableMinimapItemController()
        {
            enabled = true;
            StartShowItemsOnMinimap();
        }

        private void DisableMinimapItemController()
        {
            StopShowItemsOnMinimap();
            // Stopping first matters because disabling a MonoBehaviour does not stop the
            // coroutines it started.
            enabled = false;
        }

        #region UnityFunctions

        void Awake()
        {
            myTransform = transform;
            _sqrAllowedDistance = AllowedDistance * AllowedDistance;
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(2);
            GameManager.gameRestart += OnGameRestart;
            GameManager.cameraModeChanged += OnCameraModeChanged;
            StartShowItemsOnMinimap();
        }

        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
            GameManager.cameraModeChanged -= OnCameraModeChanged;
            StopShowItemsOnMinimap();
        }

        IEnumerator ShowItemsOnMinimap()
        {
            // The wait is built once, so a change to checkInterval takes effect only when the
            // coroutine restarts.
            WaitForSeconds wait = new WaitForSeconds(checkInterval);
            DebugHelper.Log("Starting Coroutine For Minimap Item from :"+name, GetType().Name);
            while (true)
            {
                // With no game manager or local player yet, the item is hidden. A hidden player
                // also stays hidden even when close.
                if (GameManager.Instance != null && GameManager.Instance.LocalPlayer != null && (myTransform.position - GameManager.Instance.LocalPlayer.myTransform.position).sqrMagnitude < _sqrAllowedDistance && _playerManager.isPlayerHidden == false)
                {
                    _playerManager.miniMapItem.enabled = true;
                    _playerManager.miniMapItem.ShowItem();
                }
                else
                {
                    _playerManager.miniMapItem.enabled = false;
                    _playerManager.miniMapItem.HideItem();
                }

                yield return wait;
            }
        }
        #endregion
    }
}
