/*
 * Pairs a player animation controller with the other component on its object that implements the
 * same participant interface. The constructor gives itself to each participant it finds and keeps
 * the one that is not the given controller as the networked side. The client methods that send a
 * trigger or the horizontal and vertical parameters go to the networked side. ChangeAnimation and
 * SetReceivedAnimationParameterValues apply received values to the local controller. A call whose
 * side is missing is dropped.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerAnimationControllerMediator
    {
        IPlayerAnimationControllerParticipant playerAnimationController;
        IPlayerAnimationControllerParticipant playerAnimationControllerNetworked;
        private PlayerAnimationControllerMediator(IPlayerAnimationControllerParticipant playerAnimationController)
        {
            this.playerAnimationController = playerAnimationController;

            // The cast throws unless the participant is a PlayerAnimationController. With several
            // other participants, the last one found is kept.
            var instances = InterfaceHelper.GetInterfaceComponents<IPlayerAnimationControllerParticipant>((PlayerAnimationController)playerAnimationController, false);

            for (int i = 0; i < instances.Count; ++i)
            {
                instances[i].Mediator = this;
                if (instances[i] != playerAnimationController)
                {
                    playerAnimationControllerNetworked = instances[i];
                }
            }
        }

        public static void CreateInstance(IPlayerAnimationControllerParticipant playerAnimationController)
        {
            var mediatior = new PlayerAnimationControllerMediator(playerAnimationController);
        }

        public bool IsLocalPlayer()
        {
            // Returns true when there is no networked side or that side reports the local player,
            // and the controller is not AI. With no networked component, a non-AI player counts as
            // local.
            return (playerAnimationControllerNetworked == null || playerAnimationControllerNetworked.IsLocalPlayer()) && playerAnimationController.IsAI == false;
        }

        public void ChangeAnimation(string trigger)
        {
            if (playerAnimationController != null)
            {
                playerAnimationController.ChangeAnimation(trigger);
            }
        }

        public void SetReceivedAnimationParameterValues(float horizontal, float vertical)
        {
            if (playerAnimationController != null)
            {
                playerAnimationController.SetReceivedAnimationParameterValues(horizontal, vertical);
            }
        }

        public void SendAnimationParametersClientMethod(float horizontal, float vertical)
        {
            if (playerAnimationControllerNetworked != null)
            {
                playerAnimationControllerNetworked.SendAnimationParametersClientMethod(horizontal, vertical);
            }
        }
        public void ChangeAnimationClientMethod(string trigger)
        {
            if (playerAnimationControllerNetworked != null)
            {
                playerAnimationControllerNetworked.ChangeAnimationClientMethod(trigger);
            }
        }
    }
}
