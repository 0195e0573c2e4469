/*
 * Drives the LAN host setup screen, where the player steps the round time and starting money up or
 * down with wrap-around, cycles through maps, and then creates the hosted game. Awake seeds the
 * limits and current values from UpdateChecker and sets up both sliders. OnEnable loads the common
 * atlas, subscribes OnHostStarted to the lobby's host-start event, shows the chosen mode, and
 * fills in the host name and map. OnCreateButtonClicked copies the chosen values into the gameplay
 * DataManager before asking the lobby to host. When the lobby raises its event, OnHostStarted
 * hands over to the player list panel, and OnDisable undoes the atlas load and the subscription.
 */
using torrelio.ui.mazemilitia;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.AWS.GameplayCode;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class LANGameDataSetPanel : MonoBehaviour
    {
        //Lan Gamedata Setup UI
        [Header("LAN Gamedata Set UI")]
        public Text[] AllText;
        public Slider[] AllSlider;
        [Space]
        public Image ModeImage;
        public Text SelectedModeText;
        public Image SelectedMapImage;
        public Text MapNameText;
        //Lan Gamedata Setup UI
        public Text hostname;
        /// <summary>
        /// Loaded in OnEnable and removed in OnDisable by the same path, so it is only valid while
        /// the panel is active.
        /// </summary>
        private Atlas gameDataLoad;

        /// <summary>
        /// Upper-case map name such as "CANYON", written by MapSelectButtons and by
        /// LANJoinGamePanel and read by LANPlayerListPanel for its label and sprite.
        /// </summary>
        public string mapName;
        /// <summary>
        /// The maxima, the current values and _mapValue are overwritten in Awake; only the two
        /// minima and the money step keep these initial values.
        /// </summary>
        private int _minroundtime = 5;
        private int _maxroundtime = 10;
        private int _currentroundtime = 1;
        private int _minstartingmoney = 3000;
        private int _maxstartingmoney = 16000;
        private int _currentstartingmoney = 3000;
        private int _incrementStartingMoney = 1000;
        /// <summary>
        /// One-based map index, kept between 1 and DataManager.totalMaps by SetMapNumber.
        /// </summary>
        private int _mapValue = 1;
        
        #region Unity Methods

        void Awake()
        {
            // Awake runs once per instance, so the slider ranges are set once, while OnEnable
            // refreshes the host name and map on every activation.
            FillDefaultValuesInAwake ();
        }

        void OnEnable()
        {
            Analytics.LogScreenView ("LanCreate");
            gameDataLoad = AtlasManager.Instance.LoadAtlasAtPath ("GUI/MultiPlayer/CommonUI");
            // Unsubscribed in OnDisable, so enabling the panel again does not attach a second
            // handler.
            Prototype.NetworkLobby.LobbyManager.s_Singleton.startHostEvent += OnHostStarted;
            // A null CurrentGamemode concatenates as an empty string, leaving just the leading
            // space.
            SelectedModeText.text = " " + UIManager.Instance.lan_ModeSelectPanel.CurrentGamemode;
            gameDataLoad.AssignSprite (ModeImage, UIManager.Instance.lan_ModeSelectPanel.CurrentGamemode);
            FillDefaultValues ();
        }

        void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImage (SelectedMapImage);
            AtlasManager.Instance.RemoveAtlas ("GUI/MultiPlayer/CommonUI");
            Prototype.NetworkLobby.LobbyManager.s_Singleton.startHostEvent -= OnHostStarted;
        }
        #endregion

        /// <summary>
        /// Raised by the lobby after StartHostRequested succeeds; moves from this setup screen to
        /// the player list.
        /// </summary>
        public void OnHostStarted()
        {
            UIManager.Instance.lan_PlayerListPanel.EnableInUi();
            gameObject.SetActive(false);
        }
        public void EnableInUi()
        {
            // Back from this screen hides it and reopens mode selection.
            MainMenuManager.Instance.SetBackButtonPressEvent (()=> {
                DisableInUi();
                UIManager.Instance.lan_ModeSelectPanel.EnableInUi();
            }, true);
            gameObject.SetActive(true);
        }

        public void DisableInUi()
        {
            UIManager.Instance.lan_ModeSelectPanel.EnableInUi();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// name selects the setting: "roundtime" or "startingmoney"; any other string changes
        /// nothing. Going past the maximum wraps to the minimum, e.g. a round time of 10 with a
        /// maximum of 10 becomes 11 and is reset to 5, and money with a maximum of 16000 goes 16000
        /// to 17000 and is reset to 3000.
        /// </summary>
        public void OnNextButtonClicked(string name)
        {
            switch (name)
            {
                case "roundtime":
                    _currentroundtime++;
                     if (_currentroundtime > _maxroundtime)
                    {
                        _currentroundtime = _minroundtime;
                    }
                    AllText[0].text = _currentroundtime + "/" + _maxroundtime + " min";
                    // The slider is display only here; its value follows the stepped value rather
                    // than driving it.
                    AllSlider[0].value = _currentroundtime;
                    break;
                case "startingmoney":
                    _currentstartingmoney = _currentstartingmoney + _incrementStartingMoney;
                    if (_currentstartingmoney > _maxstartingmoney)
                    {
                        _currentstartingmoney = _minstartingmoney;
                    }
                    AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;
                    AllSlider[1].value = _currentstartingmoney;
                    break;
            }

        }

        /// <summary>
        /// Mirror of OnNextButtonClicked: going below the minimum wraps to the maximum, e.g. a
        /// round time of 5 becomes 4 and is set to _maxroundtime.
        /// </summary>
        public void OnPreviousButtonClicked(string name)
        {
            switch (name)
            {
                case "roundtime":
                    _currentroundtime--;
                    if (_currentroundtime < _minroundtime)
                    {
                        _currentroundtime = _maxroundtime;
                    }
                    AllText[0].text = _currentroundtime + "/" + _maxroundtime + " min";
                    AllSlider[0].value = _currentroundtime;
                    break;
                case "startingmoney":
                    _currentstartingmoney = _currentstartingmoney - _incrementStartingMoney;
                    if (_currentstartingmoney < _minstartingmoney)
                    {
                        _currentstartingmoney = _maxstartingmoney;
                    }
                    AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;
                    AllSlider[1].value = _currentstartingmoney;
                    break;
            }
        }

        /// <summary>
        /// All work runs in the callback handed to the screen fader. Start data is filled first
        /// because the player counts below read NoOfPlayers from it.
        /// </summary>
        public void OnCreateButtonClicked()
        {
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                FillGameInitializationData();
                // The host counts as the first joined player, so with NoOfPlayers of 4 the
                // broadcast shows 3 available, 1 joined and a maximum of 4.
                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.AvailablePlayerCount = Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.NoOfPlayers - 1;

                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.JoinedPlayerCount = 1;
                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.maxPlayers = Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.NoOfPlayers;

                // The lobby's player prefab must be set before StartHostRequested so hosted
                // players spawn as the LAN player.
                Prototype.NetworkLobby.LobbyManager.s_Singleton.gamePlayerPrefab = PrefabManager.Instance.GetLanPlayerPrefab().gameObject;
                Prototype.NetworkLobby.LobbyManager.s_Singleton.StartHostRequested();
                // Once hosting is requested, back stops the host and the discovery broadcast
                // instead of returning to mode selection.
                MainMenuManager.Instance.SetBackButtonPressEvent(() =>
                {
                    Prototype.NetworkLobby.LobbyManager.s_Singleton.StopHostRequest();
                    Prototype.NetworkLobby.LobbyManager.s_Singleton.discovery.StopBroadcastOrReceiving();
                }, false);
                Analytics.LogItemSelection("MapSelection", (int)GameManager.Instance.mazeType);

            });
        }
        /// <summary>
        /// Only in SurvivalMatch: if the current map is in notAllowedMapInSurvival, it steps again
        /// by the same amount. Because SetMapNumber calls back here, stepping continues in one
        /// direction until an allowed map is reached.
        /// </summary>
        private void SetCorrectMapNumber(int number)
        {
            if (Ixnenor.MazeMilitia.Gameplaycode.GameModeManager.Instance.gameMode == GameMode.SurvivalMatch)
            {
                if (torrelio.ui.mazemilitia.DataManager.Instance.notAllowedMapInSurvival.Contains(_mapValue))
                    SetMapNumber(number);

            }
        }

        /// <summary>
        /// Adds number and wraps at the ends: with totalMaps of 8, map 8 plus 1 gives 9 and is set
        /// to 1, and map 1 minus 1 gives 0 and is set to 8.
        /// </summary>
        private void SetMapNumber(int number)
        {
            _mapValue += number;
            if (_mapValue > torrelio.ui.mazemilitia.DataManager.Instance.totalMaps)
                _mapValue = 1;
            else if (_mapValue < 1)
                _mapValue = torrelio.ui.mazemilitia.DataManager.Instance.totalMaps;
            
            SetCorrectMapNumber(number);

        }

        /// <summary>
        /// number is the step, e.g. 1 for next and -1 for previous; the resulting map is then
        /// shown.
        /// </summary>
        public void PlusMapNumber(int number)
        {
            SetMapNumber(number);
            MapSelectButtons(_mapValue);
        }

        /// <summary>
        /// Translates the one-based map index into the map name used for the image and label;
        /// values outside 1 to 8 leave the display unchanged.
        /// </summary>
        public void MapSelectButtons(int ClickedButton)
        {
            switch (ClickedButton)
            {
                case 1:
                    MapSelectButtons("CANYON", false);
                    break;
                case 2:
                    MapSelectButtons("DESERT", false);
                    break;
                case 3:
                    MapSelectButtons("FOREST", false);
                    break;
                case 4:
                    MapSelectButtons("INDUSTRY", false);
                    break;
                case 5:
                    MapSelectButtons("SNOW", false);
                    break;
                case 6:
                    MapSelectButtons("MILITARY", false);
                    break;
                case 7:
                    MapSelectButtons("ARABIC", false);
                    break;
                case 8:
                    MapSelectButtons("WAREHOUSE", false);
                    break;
            }
        }

        /// <summary>
        /// Shows the map image and label and stores mapName, then sets GameManager.Mazename by
        /// lowercasing the name, capitalising its first letter and adding "Maze", e.g. "CANYON"
        /// gives "CanyonMaze". isReceived is true when LANJoinGamePanel passes a host's map.
        /// </summary>
        public void MapSelectButtons(string ClickedButton, bool isReceived)
        {
			
            // The previous map sprite is released before the next one is loaded into the same
            // Image.
            MainMenuManager.Instance.UnloadResourceImage (SelectedMapImage);
            MainMenuManager.Instance.LoadSprite (SelectedMapImage, "MapImage/" + ClickedButton);
            MapNameText.text = string.Empty + ClickedButton+" MAP";
            mapName = ClickedButton;

            // An empty name stops here and leaves Mazename unchanged; the indexing of letters[0]
            // below needs at least one character.
            if (string.IsNullOrEmpty(ClickedButton))
                return;

            string str = ClickedButton;
            if (!isReceived)
            {
                char[] letters = ClickedButton.ToLower().ToCharArray();
                letters[0] = char.ToUpper(letters[0]);
                str = new string(letters) + "Maze";
            }
            else
            {
                char[] letters = ClickedButton.ToLower().ToCharArray();
                letters[0] = char.ToUpper(letters[0]);
                str = new string(letters) + "Maze";
            }
			GameManager.Instance.Mazename = str;
        }

        /// <summary>
        /// Maxima and defaults come from UpdateChecker; SetCorrectMapNumber(1) moves a default map
        /// that survival disallows forward to the next allowed one.
        /// </summary>
        private void FillDefaultValuesInAwake()
        {
            _maxroundtime = UpdateChecker.Instance.RoundTimeOffline;
            _maxstartingmoney = UpdateChecker.Instance.MissionCoins;
            _currentstartingmoney = UpdateChecker.Instance.DefaultMissionCoins;
            _currentroundtime = UpdateChecker.Instance.DefaultRoundTime;
            _mapValue = UpdateChecker.Instance.DefaultMap;
            SetCorrectMapNumber(1);

            AllText[0].text = _currentroundtime + "/" + _maxroundtime + " min";
            AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;

            // minValue and maxValue are set before value because a Unity Slider clamps value to
            // its current range.
            AllSlider[0].minValue = _minroundtime; AllSlider[1].minValue = _minstartingmoney;
            AllSlider[0].maxValue = _maxroundtime; AllSlider[1].maxValue = _maxstartingmoney;

            AllSlider[0].value = _currentroundtime; AllSlider[1].value = _currentstartingmoney;
        }
        /// <summary>
        /// Split(null) splits on whitespace and only the first word is used, e.g. a profile name
        /// "player one" gives "PLAYER's Host".
        /// </summary>
        private void FillDefaultValues()
        {
            string[] arr = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName.Split(null);
            hostname.text = arr[0].ToUpper() + "'s Host";
            MapSelectButtons(_mapValue);
        }

        /// <summary>
        /// The host label becomes the broadcast gameName, which LANJoinGamePanel shows as the
        /// host's name on joining clients.
        /// </summary>
        private void FillGameInitializationData()
        {
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.gameMode = GameModeManager.Instance.gameMode.ToString();
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.MissionCredits = _currentstartingmoney;
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.RoundTime = _currentroundtime;
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.gameName = hostname.text;
        }

    }

}
