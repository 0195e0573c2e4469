/*
 * Shows a floating name and health bar over the player currently targeted, following that player
 * on screen. HavePlayerBatav switches the panel to a new target, subscribes to its health changes
 * and cancels any pending hide; HaveSantaiJa hides the panel after disableTime and unsubscribes.
 * OnCameraModeChanged chooses between following the target within a clamped vertical band (FPS and
 * third person) and a fixed slot at the top (top view). Initialize must be called first, because
 * LateUpdate projects through the owning player's raycast camera.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayerIndicatorCanvas : MonobehaviorBase
    {
        public Text playerName;
        public Image healthBar;
        public RectTransform canvasRectTransform;
        public CanvasGroup canvasGroup;
        public float minYAnchorFps = 30f;
        public float minYAnchorTps = 110f;
        public float maxYAnchorFps = 65f;
        public float maxYAnchorTps = 145f;
        public float offsetFromTop = -15f;
        public float disableTime = 1f;
        public float enableTime = 0.1f;

        private bool _isDisabled;
        private bool _disablePending;
        /// <summary>
        /// This clamp band is used until OnCameraModeChanged picks the values for the current mode.
        /// </summary>
        private float _minYAnchor = 35f;
        private float _maxYAnchor = 40f;
        private bool _repositionPanel = true;

        private PlayerManager _playerManager;
        private MovementEffects.CoroutineHandle _disabler;
        private PlayerManager _targetPlayer;
        private Vector3 _targetPosition3D;
        private Vector2 _targetAnchorPosition;

        public void Initialize(PlayerManager player)
        {
            _playerManager = player;
            healthBar.fillAmount = 1f;
        }

        private void HealthChanged(bool showDmaage = false)
        {
            if (_targetPlayer != null)
            {
                // A health of 75 gives a fill of 0.75.
                healthBar.fillAmount = _targetPlayer.playerHealth.Health * 0.01f;
            }
        }

        private void RegisterMethods(PlayerManager player)
        {
            player.playerHealth.healthValueChanged += HealthChanged;
        }

        private void UnRegisterMethods(PlayerManager player)
        {
            player.playerHealth.healthValueChanged -= HealthChanged;
        }

        public void InitializePlayerIndicator(PlayerManager player)
        {
            playerName.text = player.playerId.PlayerName;
            RegisterMethods(player);
        }

        public void HavePlayerBatav(PlayerManager targetPlayer)
        {
            // Cancels any hide scheduled by HaveSantaiJa, so a target seen again within
            // disableTime keeps its panel and subscription.
            this.CancelInvokeAction(_disabler);
            _isDisabled = false;
            _disablePending = false;
            if (targetPlayer != null)
            {
                // The panel is rebuilt when it is hidden or the target's id differs. A hidden
                // panel for the same player is rebuilt too, which restores the health subscription
                // removed on hide.
                if (!gameObject.activeInHierarchy ||  _targetPlayer.playerId.Id != targetPlayer.playerId.Id )
                {
                    if (_targetPlayer != null)
                        UnRegisterMethods(_targetPlayer);
                    _targetPlayer = targetPlayer;
                    InitializePlayerIndicator(targetPlayer);
                    // The panel stays transparent for enableTime after activation, by which time
                    // LateUpdate has positioned it.
                    canvasGroup.alpha = 0f;
                    gameObject.SetActive(true);
                    this.InvokeAction(() => { canvasGroup.alpha = 1f; }, enableTime);
                }
            }
        }

        public void HaveSantaiJa(PlayerManager targetPlayer)
        {
            // The two flags keep repeated calls from scheduling more than one hide.
            if (!_isDisabled && !_disablePending)
            {
                _disablePending = true;
                _disabler = this.InvokeAction(() =>
                {
                    _disablePending = false;
                    UnRegisterMethods(targetPlayer);
                    gameObject.SetActive(false);
                    _isDisabled = true;
                }, disableTime);
            }
        }

        public void OnCameraModeChanged(CameraMode cameraMode)
        {
            _repositionPanel = true;
            switch (cameraMode)
            {
                case CameraMode.FPS:
                    _minYAnchor = minYAnchorFps;
                    _maxYAnchor = maxYAnchorFps;
                    myRectTransform.pivot = new Vector2(0.5f, 0f);
                    myRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    myRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    LateUpdate();
                    break;
                case CameraMode.ThirdPerson:
                    _minYAnchor = minYAnchorTps;
                    _maxYAnchor = maxYAnchorTps;
                    myRectTransform.pivot = new Vector2(0.5f, 0f);
                    myRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    myRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    LateUpdate();
                    break;
                case CameraMode.TopView:
                    // Top view stops LateUpdate from moving the panel and pins it offsetFromTop
                    // below the top edge.
                    _repositionPanel = false;
                    myRectTransform.pivot = new Vector2(0.5f, 1f);
                    myRectTransform.anchorMax = new Vector2(0.5f, 1f);
                    myRectTransform.anchorMin = new Vector2(0.5f, 1f);
                    myRectTransform.anchoredPosition = new Vector2(myRectTransform.anchoredPosition.x, offsetFromTop);
                    break;
            }
        }

        private void LateUpdate()
        {
            if (_targetPlayer != null)
            {
                // A dead target is not followed, so the panel stays where it was last placed.
                if( _repositionPanel && _targetPlayer.IsAlive())
                {
                    _targetPosition3D = _targetPlayer.transform.position;
                    _targetPosition3D.y += _targetPlayer.playerheight;
                    _targetAnchorPosition = Utility.WorldToCanvasPosition(canvasRectTransform, _playerManager.weaponManager.laserBeam.raycastCamera, _targetPosition3D);
                    // Only the height is clamped: in third person with the defaults, a projected y
                    // of 300 becomes 145 and one of 50 becomes 110.
                    _targetAnchorPosition.y = FastImplementations.Clamp(_targetAnchorPosition.y, _minYAnchor, _maxYAnchor);
                    myRectTransform.anchoredPosition = _targetAnchorPosition;
                }
            }
            else
                gameObject.SetActive(false);
        }
    }
}
