/*
 * Grenade pickup trigger: a collider tagged Player adds one grenade to the weaponselector on
 * player, or on the object named playerController, plays the switch sound and destroys the pickup.
 */
using Ixnenor.MazeMilitia.MMBase;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class grenadepickup : MonoBehaviour
	{
	
		weaponselector inventory;
		public GameObject player;
		
		void Start()
		{
			if(player==null)
			{
				player = GameObject.Find("playerController");
			}
			inventory = player.GetComponent<weaponselector>();
		}
		
		void OnTriggerEnter(Collider other)
		{
			if(other.tag == "Player")
			{
			    inventory.grenade++;
			    inventory.playSwithSound();
	
				Destroy(gameObject);
			}
		}
	}
}
