/*
 * On Awake, asks a new GameModePlayerAbilityParameters whether the player can open gates. If not,
 * it removes this object's bl_MiniMapItem. Then it destroys itself, so the check runs once per
 * object.
 */
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class MinimapMaGateNuBhavishya : MonoBehaviour
    {
        void Awake()
        {
            GateNubhavishyaNakkiKaro();
        }
        void GateNubhavishyaNakkiKaro()
        {
            if (new GameModePlayerAbilityParameters().CanPlayerOpenGate() == false)
            {
                bl_MiniMapItem gameMiniMapItem = GetComponent<bl_MiniMapItem>();
                if (gameMiniMapItem)
                    Destroy(gameMiniMapItem);

            }
            Destroy(this);
        }
    }
}
