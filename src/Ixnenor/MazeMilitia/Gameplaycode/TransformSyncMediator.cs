/*
 * Joins a transform sync component with the other participant on its object, so that position and
 * rotation updates flow through one mediator. SendSyncData asks the networked participant to send.
 * The two SetTargetTransformData overloads, one taking a full rotation and one taking a single
 * float angle, pass received targets to the local component. The constructor also passes the
 * initial rotation compression flag to the networked participant.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class TransformSyncMediator{	

		ITransformSyncParticipant _transformSync;
		ITransformSyncParticipant _transformSyncNetworked;

		/// <summary>
		/// The getter reads the local component, but the setter writes only the networked one. With
		/// no networked participant, a set value is lost, and the getter need not reflect what was
		/// set.
		/// </summary>
		public bool RotationCompressed
		{
			get{ return _transformSync.RotationCompressed; }
			set
			{
				if(_transformSyncNetworked != null) _transformSyncNetworked.RotationCompressed = value;	
			}
		}

		public TransformSyncMediator(ITransformSyncParticipant transformSync, bool rotationCompressed)
		{
			_transformSync = transformSync;

			var instances = InterfaceHelper.GetInterfaceComponents<ITransformSyncParticipant>((TransformSync)transformSync, false);


			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;

				if(instances[i] != transformSync)
				{
					_transformSyncNetworked = instances[i];
					_transformSyncNetworked.RotationCompressed = rotationCompressed;
				}
			}
		}

		public static void CreateInstance(ITransformSyncParticipant transformSync, bool rotationCompressed)
		{
			TransformSyncMediator mediatior = new TransformSyncMediator(transformSync, rotationCompressed);
		}

		public bool IsLocalPlayer()
		{
			return (_transformSyncNetworked == null || _transformSyncNetworked.IsLocalPlayer()) && _transformSync.IsAI == false;;
		}

		public void SetTargetTransformData(Vector3 pos, Quaternion rot)
		{
			if(_transformSync != null)
			{
				_transformSync.SetTargetTransformData(pos, rot);
			}
		}

		public void SetTargetTransformData(Vector3 pos, float yRot)
		{
			if(_transformSync != null)
			{
				_transformSync.SetTargetTransformData(pos, yRot);
			}
		}

		public void SendSyncData()
		{
			if(_transformSyncNetworked != null)
			{
				_transformSyncNetworked.SendSyncData();
			}
		}
	}
}
