/*
 * Loads a maze prefab by name from Resources, replaces the current maze instance and applies the
 * maze's ambient light color. It then assigns a minimap texture, loaded by the maze's own name, if
 * the game manager's minimap has none. Other code reads the current maze's spawn-point root and
 * gate through it, and can toggle the maze's reflection probe, which is rendered again when
 * enabled. The static Instance is the last MazeManager to run Awake.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Singleton class to manage all mazes in the scene.
    /// </summary>
    public class MazeManager : MonoBehaviour {

    

        public static MazeManager Instance;

        private Maze _currentMaze;
        private Texture2D _currentMinimap;

        private string currentMazeName;

        public string GetCurrentMazeName()
        {
            return currentMazeName;
        }

        public void EnableReflectionProbe(bool isEnable)
        {
            // Does nothing without a maze or a probe; enabling first activates the probe's
            // GameObject if it is inactive, then renders the probe once.
            if (_currentMaze && _currentMaze.reflectionProbe != null)
            {
                if (isEnable && !_currentMaze.reflectionProbe.gameObject.activeInHierarchy)
                    _currentMaze.reflectionProbe.gameObject.SetActive(true);
                _currentMaze.reflectionProbe.enabled = isEnable;
                if (isEnable)
                    _currentMaze.reflectionProbe.RenderProbe();
            }
        }

        public void SpawnMaze(string mazeName)
        {
            var mazeObject = Resources.Load<GameObject>(mazeName);
            DebugHelper.Log(mazeName + " maze Loaded" + (mazeObject != null ? mazeObject.name : "null"), GetType().Name);
            // The name is recorded even when loading fails, and the previous maze then stays in
            // place.
            currentMazeName = mazeName;

            if (mazeObject != null)
            {
                DebugHelper.Log(mazeName + " maze is going to created", GetType().Name);
                // The old maze is destroyed before the new one is instantiated.
                DestroyCurrentMaze();
                var maze = Instantiate(mazeObject);
                _currentMaze = maze.GetComponent<Maze>();

                RenderSettings.ambientLight = _currentMaze.ambientLightColor;
            }

            mazeObject = null;

            // Runs whether or not a new maze loaded, so after a failed load it works from the maze
            // still in place.
            SetMiniMapTexture();
        }

        public void SetMiniMapTexture()
        {
            // A texture is assigned only while the minimap's MapTexture is null, so an existing
            // map is left untouched.
            if (_currentMaze != null && GameManager.Instance.minimap.MapTexture == null)
            {
                _currentMinimap = Resources.Load<Texture2D>(_currentMaze.mazeName);
                if (_currentMinimap != null)
                {
                    GameManager.Instance.minimap.MapTexture = _currentMinimap;
                    _currentMinimap = null;
                }
            }
        }

        public Transform GetCurrenMazeSpawnPointsParent()
        {
            // Both getters need a maze set by SpawnMaze or SetCurrentMaze; with none they throw.
            return _currentMaze.spawnPointsParent;
        }

        public Transform GetCurrentGateTarget()
        {
            return _currentMaze.gate;
        }

        /// <summary>
        /// Adopts an existing maze without loading anything, changing the ambient light or touching
        /// the minimap.
        /// </summary>
        public void SetCurrentMaze(Maze maze)
        {
            _currentMaze = maze;
        }

        private void DestroyCurrentMaze()
        {
            if (_currentMaze != null)
            {
                Destroy(_currentMaze.gameObject);
                Destroy(_currentMinimap);
            }
        }
        
        private void Awake()
        {
            Instance = this;
        }

        private void OnDisable()
        {
        }
    }
}
