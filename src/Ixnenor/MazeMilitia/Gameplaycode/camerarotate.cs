/*
 * Vertical look of the player's view camera. The look stick (CnVertical1) tilts the camera within
 * minimumY..maximumY, scaled by the saved look sensitivity, and dorecoil kicks the view upwards by
 * the given degrees; the kick then settles back at recoilRecoverySpeed degrees per second.
 * Turning left and right is done on the player root by PlayerRotation.
 */
using CnControls;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class camerarotate : MonobehaviorBase
    {
        public float minimumY = -60f;
        public float maximumY = 60f;
        public float recoilRecoverySpeed = 20f;

        [SerializeField]
        private string _lookAxis = "CnVertical1";

        private float _rotationX;
        private float _recoil;
        private Vector3 _startingLocalEuler;

        void Start()
        {
            _startingLocalEuler = myTransform.localEulerAngles;
        }

        void Update()
        {
            float sensitivity = 1f;
            if (torrelio.ui.mazemilitia.DataManager.Instance != null)
            {
                sensitivity = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.mouseSensitivity;
            }

            _rotationX -= CnInputManager.GetAxis(_lookAxis) * sensitivity * Constants.InputScaleFactor * Time.deltaTime;
            _rotationX = Mathf.Clamp(_rotationX, minimumY, maximumY);
            _recoil = Mathf.MoveTowards(_recoil, 0f, recoilRecoverySpeed * Time.deltaTime);

            myTransform.localEulerAngles = new Vector3(_startingLocalEuler.x + _rotationX - _recoil, _startingLocalEuler.y, _startingLocalEuler.z);
        }

        /// <summary>
        /// Kicks the view up by amount degrees, which wears off over the next frames.
        /// </summary>
        public void dorecoil(float amount)
        {
            _recoil = Mathf.Clamp(_recoil + amount, 0f, maximumY - minimumY);
        }
    }
}
