using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// A weapon that also fires from a given position and rotation.
    /// </summary>
    public interface IWeaponFunctionsExtended : IWeaponFunctions
    {
        void fire(Vector3 position, Quaternion rotation);
    }
}
