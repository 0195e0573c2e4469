/*
 * Forwards FiringStopped to the linked CrosshairController, which clears its fire animator flag.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class CrosshairEventDispatcher : MonoBehaviour
	{
		public CrosshairController crosshairController;

		public void FiringStopped()
		{
			crosshairController.FireStopped();
		}
	}
}
