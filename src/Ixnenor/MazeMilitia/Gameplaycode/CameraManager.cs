/*
 * Coordinates cameras: it cycles through the FPS, ThirdPerson and TopView modes by running the
 * command mapped to each mode, keeps a single undo command, and picks spectator targets among
 * living players. Spectator selection rescans the scene for PlayerManager components whose IsAlive
 * is true, then wraps the requested index into that list. An index of -1 or an empty list falls
 * back to the game manager's local player. The instance is found in the scene on first use or
 * created on demand. The restart handler that resets spectator state is subscribed only after a
 * two-second delay in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CameraManager : MonoBehaviour
    {
        public static CameraManager _instance;

        public TopViewCameraFollow playerCamera2D;
        public float orthographicSizeOf2DCam = 18;

        /// <summary>
        /// Each mode maps to a command object, and GotoNextCameraMode runs the command for the mode
        /// at the current index.
        /// </summary>
        public Dictionary<CameraMode, ICommand> cameraModeChangeCommands = new Dictionary<CameraMode, ICommand>()
        {
            { CameraMode.FPS, new FPSCameraModeCommand()},
            { CameraMode.ThirdPerson, new TPSCameraModeCommand()},
            { CameraMode.TopView, new TopViewCameraModeCommand()}
        };

        private Texture2D bleederImage;
        private bool _canChangeView = true;
        /// <summary>
        /// This order sets the cycling order and gives _currentCameraModeIndex its meaning; the
        /// command dictionary needs a key for every entry, or GotoNextCameraMode throws.
        /// </summary>
        private List<CameraMode> _cameraModes = new List<CameraMode>() { CameraMode.FPS, CameraMode.ThirdPerson, CameraMode.TopView };
        private ICommand undoCommand;
        private CameraMode _cameraMode;
        private int _currentCameraModeIndex;
        private int _spectatorTargetIndex = -1; //-1 means local player
        private List<PlayerManager> _spectatorTargetList = new List<PlayerManager>();

        public CameraMode cameraMode
        {
            get { return _cameraMode; }
            set
            {
                _cameraMode = value;
                // Keeps the cycling index in step with the mode; a mode not in the list sets -1,
                // which the next GotoNextCameraMode turns into 0 when view changes are allowed.
                _currentCameraModeIndex = _cameraModes.IndexOf(_cameraMode);
            }
        }

        public static CameraManager Instance
        {
            get
            {
                // The scene is searched first; only when no manager exists is a new GameObject
                // with this component created, so reading Instance can create a manager.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<CameraManager>();
                }
                return _instance ??
                       (_instance = new GameObject("CameraManager").AddComponent<CameraManager>());
            }
            set { _instance = value; }
        }

        public void OnGameRestart()
        {
            // Sets 0 rather than -1 and empties the list, so GetSpectatorTarget returns the local
            // player until a navigation call rescans and refills the list.
            _spectatorTargetIndex = 0;
            _spectatorTargetList.Clear();
        }

        public void OnLocalPlayerSpawned()
        {
            // A local spawn resets spectator state the same way a restart does.
            OnGameRestart();
        }

        public void OnLandmineVisibilityChanged(bool landmineVisible)
        {
            if (playerCamera2D != null)
            {
                // Shows or hides objects on the Landmine layer in the top-view camera only;
                // nothing happens when no top-view camera is assigned.
                if (landmineVisible)
                    playerCamera2D.AddLayerMaskToCamera("Landmine");
                else
                    playerCamera2D.RemoveLayerMaskFromCamera("Landmine");
            }
        }

        public void OnCameraModeChangeAbilityChanged(bool canchange)
        {
            _canChangeView = canchange;
        }

        public void GotoPreviousSpectatorTarget()
        {
            // Stepping back from 0 gives -1, which the wrap turns into the last living player;
            // stepping back from -1 gives -2, which also wraps to the last.
            _spectatorTargetIndex = GetSpectatorCameraTargetPlayerIndex(_spectatorTargetIndex - 1);
        }

        public void GotoNextSpectatorTarget()
        {
            // Stepping past the end wraps to 0; with no living players the stored index becomes
            // -1, the local player.
            _spectatorTargetIndex = GetSpectatorCameraTargetPlayerIndex(_spectatorTargetIndex + 1);
        }
        
        public PlayerManager GetLastSpectatorTarget()
        {
            // Peeks at the previous target without moving the index, but still rescans and
            // rebuilds the player list.
            int correctIndex = GetSpectatorCameraTargetPlayerIndex(_spectatorTargetIndex-1);
            return correctIndex == -1 ? GameManager.Instance.LocalPlayer : 
                _spectatorTargetList[correctIndex];
        }

        public PlayerManager GetSpectatorTarget()
        {
            // Reads the list from the last scan without rescanning, and rewraps the stored index
            // against the current count.
            return _spectatorTargetIndex == -1 || _spectatorTargetList.Count == 0
                ? GameManager.Instance.LocalPlayer
                : _spectatorTargetList[GetCorrectSpectatorTargetIndex(_spectatorTargetIndex, _spectatorTargetList.Count)];
        }

        public PlayerManager GetNextSpectatorTarget()
        {
            int correctIndex = GetSpectatorCameraTargetPlayerIndex(_spectatorTargetIndex+1);
            return correctIndex == -1 ? GameManager.Instance.LocalPlayer :
                _spectatorTargetList[correctIndex];
        }

        public void GotoNextCameraMode()
        {
            // When view changes are blocked the index stays put, but the command for the current
            // mode still runs, applying that mode again.
            if (_canChangeView)
            {
                _currentCameraModeIndex++;
                if (_currentCameraModeIndex >= _cameraModes.Count)
                {
                    _currentCameraModeIndex = 0;
                }
            }

            cameraModeChangeCommands[_cameraModes[_currentCameraModeIndex]].Execute();
        }

        public CameraMode GetNextPossibleCameraMode(CameraMode currentCameraMode)
        {
            // A mode that is not in the list gives -1 here, which becomes 0, so FPS is returned.
            var index = _cameraModes.IndexOf(currentCameraMode);
            index++;
            if (index >= _cameraModes.Count) index = 0;
            return _cameraModes[index];
        }

        public CameraMode GetNextPossibleCameraModeFromCurrentMode()
        {
            // Same wrap from the stored index, e.g. TopView at index 2 wraps to FPS at 0.
            var index = _currentCameraModeIndex;
            index++;
            if (index >= _cameraModes.Count) index = 0;
            return _cameraModes[index];
        }

        public void SetUndoCommand(ICommand command)
        {
            undoCommand = command;
        }

        public void UndoCameraMode()
        {
            if (undoCommand == null)
            {
                return;
            }
            // The stored command runs at most once; clearing it makes a second undo do nothing
            // until SetUndoCommand stores another.
            undoCommand.Execute();
            undoCommand = null;
        }

        int GetSpectatorCameraTargetPlayerIndex(int selectedIndex)
        {
            UpdateSpectatorTargetList();
            return GetCorrectSpectatorTargetIndex(selectedIndex, _spectatorTargetList.Count);
        }

        /// <summary>
        /// Example with 3 players: -1 becomes 2, 3 becomes 0, 1 stays 1. A list of one always
        /// yields 0, and an empty list yields -1, the local player.
        /// </summary>
        private int GetCorrectSpectatorTargetIndex(int selectedIndex, int spectatorTargetListCount)
        {
            if (spectatorTargetListCount == 0)
            {
                return -1;
            }
            if (selectedIndex < 0)
            {
                selectedIndex = spectatorTargetListCount - 1;
            }
            if (selectedIndex > spectatorTargetListCount - 1 || spectatorTargetListCount == 1)
            {
                return 0;        
            }

            return selectedIndex;
        }

        void UpdateSpectatorTargetList()
        {
            // Rebuilds the list from every PlayerManager in the scene on each call, keeping only
            // those whose IsAlive is true; indices refer to positions in this freshly built list.
            var _playerManagersArray = FindObjectsOfType<PlayerManager>();
            _spectatorTargetList.Clear();

            for (int i = 0; i < _playerManagersArray.Length; i++)
            {
                if (_playerManagersArray[i].IsAlive())
                {
                    _spectatorTargetList.Add(_playerManagersArray[i]);
                }
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                //If I am the first instance, make me the Singleton
                Instance = this;
            }
        }

        IEnumerator Start()
        {
            // A restart raised during these two seconds is not handled by this manager.
            yield return new WaitForSeconds(2f);
            GameManager.gameRestart += OnGameRestart;
        }

        private void OnDestroy()
        {
            // Removes the handler so the static event stops calling a destroyed manager.
            GameManager.gameRestart -= OnGameRestart;
        }
    }
}
