/*
 * Does nothing when executed. It serves as the undo when no mode change needs reverting.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class NoEffectCommand : ICommand
    {
        public void Execute()
        {
        }
    }
}
