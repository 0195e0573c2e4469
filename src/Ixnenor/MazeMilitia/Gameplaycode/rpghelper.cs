using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RPGHelper : MonoBehaviour
	{
		public  Transform  myTransform;
		public  PlayerManager player;
 
		/// <summary>
		/// Controls weapon player shooting
		/// </summary>
		/// <param name="avyo">If set to <c>true</c>[avyo].</param>
		public void MaroVaroAvyo(bool avyo)
		{
			if(player.playerId.IsLocalPlayer())
				player.SwitchOnAutoShoot(!avyo);
		}

		private void Awake()
		{
			myTransform = transform;
		}
	}
}
