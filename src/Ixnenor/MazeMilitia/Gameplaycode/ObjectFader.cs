/*
 * Temporarily highlights a renderer by appending highlighterMaterial as an extra material slot.
 * After DataManager's playerHighlightTime it removes that slot and destroys the component. OnStart
 * must be called to begin; until then, Update and OnDisable do nothing.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class ObjectFader : MonoBehaviour
	{
		Color _tempMainTexColor;
		Material _mainMaterial;
		public Material highlighterMaterial;
		Material[] _materials;
		public Renderer myRenderer;
		bool _isOnStartCalled;
		public float timeToFadeIn = 1.5f;
		float tempT;

		public void OnStart()
		{
			timeToFadeIn = torrelio.ui.mazemilitia.DataManager.Instance.playerHighlightTime;
			_mainMaterial = myRenderer.material;
			// A renderer whose first material lacks _Color gets no highlight, and the component
			// removes itself.
			if (!_mainMaterial.HasProperty("_Color"))
			{
				Destroy(this);
				return;
			}
			AssignMaterials();
			_isOnStartCalled = true;
		}

		void AssignMaterials()
		{
			_materials = new Material[myRenderer.materials.Length + 1];
			for (int i = 0; i < myRenderer.materials.Length; i++)
			{
				_materials[i] = myRenderer.materials[i];
			}
			_materials[_materials.Length - 1] = highlighterMaterial;
			myRenderer.materials = _materials;
		}

		void ReassignMaterial()
		{
			// Drops the last slot, which relies on the highlighter still being last, where
			// AssignMaterials put it.
			_materials = new Material[myRenderer.materials.Length - 1];
			for (int i = 0; i < myRenderer.materials.Length - 1; i++)
			{
				_materials[i] = myRenderer.materials[i];
			}
			myRenderer.materials = _materials;
		}

		void RemoveHighlight()
		{
			// The flag is cleared first, so the timer and OnDisable cannot remove a second slot.
			if (_isOnStartCalled)
			{
				_isOnStartCalled = false;
				ReassignMaterial();
				Destroy(this);
			}
		}

		private void Update()
		{
			if (_isOnStartCalled)
			{
				tempT += Time.deltaTime;
				if (tempT >= timeToFadeIn)
				{
					RemoveHighlight();
				}
			}
		}

		void OnDisable()
		{
			RemoveHighlight();
		}
	}
}
