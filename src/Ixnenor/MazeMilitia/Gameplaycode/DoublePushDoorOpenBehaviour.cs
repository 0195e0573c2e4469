/*
 * Swings a pair of doors open in opposite directions and puts them back. The constructor captures
 * each door's starting local rotation, OpenGate tweens both doors over the controller's
 * timeToOpen, and ResetGate restores the captured rotations. The opening flag, shared by both
 * methods, blocks a second open while one is running. A reset asked for mid-swing is queued and
 * applied when the left door's tween completes.
 */
using UnityEngine;
using System;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DoublePushDoorOpenBehaviour : IGateOpenBehaviour
    {
        private Quaternion _leftDoorStartingLocalRotation;
        private Quaternion _rightDoorStartingLocalRotation;
        private Transform _leftDoor;
        private Transform _rightDoor;

        /// <summary>
        /// A reset queued by ResetGate while a swing is running. It runs once and is cleared when
        /// the swing completes.
        /// </summary>
        private Action _actionAfterGateOpens;

        private bool _isGateOpening;

        public DoublePushDoorOpenBehaviour(GateController gateController)
        {
            _leftDoor = gateController.leftDoor;
            _rightDoor = gateController.rightDoor;
            _leftDoorStartingLocalRotation = _leftDoor.localRotation;
            _rightDoorStartingLocalRotation = _rightDoor.localRotation;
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
                // The rotations are relative to each door's current pose: the left door turns -90
                // degrees and the right door +90 about their own up axes. Only ResetGate brings
                // them back to the captured start.
                LeanTween.rotateAroundLocal(_leftDoor.gameObject, _leftDoor.up, -90.0f, gateController.timeToOpen).setEase(LeanTweenType.easeOutSine)
                    .setOnComplete(() =>
                    {
                        EnableDoorCollider(false);
                        if (_actionAfterGateOpens != null)
                        {
                            _actionAfterGateOpens();
                            _actionAfterGateOpens = null;
                        }
                        _isGateOpening = false;
                    });
                LeanTween.rotateAroundLocal(_rightDoor.gameObject, _rightDoor.up, 90.0f, gateController.timeToOpen).setEase(LeanTweenType.easeOutSine);
            }
        }



        public void ResetGate(GateController gateController)
        {
            if (_isGateOpening)
            {
                // The restore waits until the swing finishes, so the tween has ended before the
                // start rotations are applied.
                _actionAfterGateOpens = () =>
                {
                    _leftDoor.localRotation = _leftDoorStartingLocalRotation;
                    _rightDoor.localRotation = _rightDoorStartingLocalRotation;
                    _isGateOpening = false;
                };
            }
            else
            {
                EnableDoorCollider(true);
                _leftDoor.localRotation = _leftDoorStartingLocalRotation;
                _rightDoor.localRotation = _rightDoorStartingLocalRotation;
            }
        }


    }
}
