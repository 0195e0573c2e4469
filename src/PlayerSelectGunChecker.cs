/*
 * On start, turns on the child whose name matches the equipped primary gun in DataManager's game
 * data; if none matches, nothing changes.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public class PlayerSelectGunChecker : MonoBehaviour
{
    void Start()
    {
		Transform equipedPrimaryGun = gameObject.transform.FindChild(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.equipedPrimaryGunName);

		if(equipedPrimaryGun != null)
		{
			equipedPrimaryGun.gameObject.SetActive (true);
		}
	}
}
