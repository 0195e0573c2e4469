/*
 * Relays a propack on or off status between the propack effector and the other participant on its
 * object. SendPropackStatus goes to the networked participant and ReceivePropackStatus goes to the
 * local effector, and each call is dropped if its side is missing. The constructor makes itself
 * the mediator of every participant it finds.
 */
using UnityEngine;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PropackEffectorMediator{
		public Transform myTransform;
		
		IPropackEffectParticipant _propackEffector;
		IPropackEffectParticipant _propackEffectorNetworked;
		
		private PropackEffectorMediator(IPropackEffectParticipant propackEffector)
		{
			_propackEffector = propackEffector;

			var instances = InterfaceHelper.GetInterfaceComponents<IPropackEffectParticipant>((PropackEffector)propackEffector, false);
			
			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;
				
				if(instances[i] != propackEffector)
				{
					_propackEffectorNetworked = instances[i];
				}
			}		
		}
		
		public static void CreateInstance(IPropackEffectParticipant propackEffector)
		{
			PropackEffectorMediator mediatior = new PropackEffectorMediator(propackEffector);
		}
		
		public bool IsLocalPlayer()
		{
			// Returns true when no networked participant exists or it reports local, and the
			// effector is not AI.
			return (_propackEffectorNetworked == null || _propackEffectorNetworked.IsLocalPlayer()) && _propackEffector.IsAI == false;;
		}
		public void SendPropackStatus(bool enabled)
		{
			if(_propackEffectorNetworked != null)
			{
				_propackEffectorNetworked.SendPropackStatus(enabled);
			}
		}	
		
		public void ReceivePropackStatus(bool enabled)
		{
			if(_propackEffector != null)
			{
				_propackEffector.ReceivePropackStatus(enabled);
			}
		}
	}
}
