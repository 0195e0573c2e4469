/*
 * Slides a single gate leaf sideways to open it and snaps it back on reset. The starting local
 * position is recorded at construction. OpenGate tweens the leaf and disables its collider when
 * done, and ResetGate restores the position, the collider and the opening flag.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class SingleSlideOpenBehaviour : IGateOpenBehaviour
    {
        private Vector3 _startingLocalPosition;
        private bool _isGateOpening;

        public SingleSlideOpenBehaviour(GateController gateController)
        {
            _startingLocalPosition = gateController.gateDoors.localPosition;
        }

        private void EnableDoorCollider(bool isEnabled, GateController gateController)
        {
            // Looks for the collider on the gate object itself, not on its children.
            gateController.gateDoors.GetComponent<Collider>().enabled = isEnabled;
        }

        public void OpenGate(GateController gateController)
        {
            if (!_isGateOpening)
            {
                _isGateOpening = true;
                // Moves the leaf 3.385 units along negative local x from wherever it is, for
                // example from x = 1 to x = -2.385.
                LeanTween.moveLocal(gateController.gateDoors.gameObject, gateController.gateDoors.localPosition + new Vector3(-3.385f, 0, 0), gateController.timeToOpen)
                    .setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                    {
                        EnableDoorCollider(false, gateController);
                        _isGateOpening = false;
                    });
            }
        }



        public void ResetGate(GateController gateController)
        {
            LeanTween.cancel(gateController.gateDoors.gameObject);
            gateController.gateDoors.localPosition = _startingLocalPosition;
            EnableDoorCollider(true, gateController);
            _isGateOpening =false;
        }
    }
}
