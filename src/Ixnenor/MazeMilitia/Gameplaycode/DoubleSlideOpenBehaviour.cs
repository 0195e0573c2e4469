/*
 * Slides a pair of doors apart and back. The constructor records each door's starting local
 * position, and OpenGate moves both doors outward over timeToOpen. When the left door's tween
 * completes, its callback disables both door colliders and clears the opening flag. ResetGate
 * returns the doors to the recorded positions and re-enables the colliders straight away.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DoubleSlideOpenBehaviour : IGateOpenBehaviour
    {
        private Vector3 _leftDoorStartingLocalPosition;
        private Vector3 _rightDoorStartingLocalPosition;
        private Transform _leftDoor;
        private Transform _rightDoor;
        private bool _isGateOpening;



        public DoubleSlideOpenBehaviour(GateController gateController)
        {
            _leftDoor = gateController.leftDoor;
            _rightDoor = gateController.rightDoor;
            _leftDoorStartingLocalPosition = _leftDoor.localPosition;
            _rightDoorStartingLocalPosition = _rightDoor.localPosition;
        }

        private void EnableDoorCollider(bool isEnabled)
        {
            _leftDoor.GetComponentInChildren<Collider>().enabled = isEnabled;
            _rightDoor.GetComponentInChildren<Collider>().enabled = isEnabled;
        }

        public void OpenGate(GateController gateController)
        {
            if (!_isGateOpening)
            {
                _isGateOpening = true;
                // The offsets are added to the current position: a left door at local (0, 0, 0)
                // ends at (-2.25, 0, 0), and the right door moves +2.25 on x.
                LeanTween.moveLocal(_leftDoor.gameObject, _leftDoor.localPosition + new Vector3(-2.25f, 0, 0), gateController.timeToOpen)
                    .setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                {
                    EnableDoorCollider(false);
                    _isGateOpening = false;
                });
                LeanTween.moveLocal(_rightDoor.gameObject, _rightDoor.localPosition + new Vector3(2.25f, 0, 0), gateController.timeToOpen)
                    .setEase(LeanTweenType.easeOutSine);
            }
        }



        public void ResetGate(GateController gateController)
        {
            // Unlike opening, the reset is instant. It also clears the flag, so the gate can open
            // again.
            LeanTween.cancel(_leftDoor.gameObject);
            LeanTween.cancel(_rightDoor.gameObject);
            EnableDoorCollider(true);
            _leftDoor.localPosition = _leftDoorStartingLocalPosition;
            _rightDoor.localPosition = _rightDoorStartingLocalPosition;
            _isGateOpening = false;
        }
    }
}
