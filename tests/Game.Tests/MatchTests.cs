using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

// The offline match's rules: death and respawn, the round's end and its rewards, the game modes.
public class MatchTests : GameTest
{
    // the AI opponents of the match
    PlayerManager enemy, second;

    // From the main menu, with the game mode picked as the mode panels pick it, into the offline
    // match, as the take-trial button does, with one AI opponent (two with more), until the local
    // player is set up and the round's freeze time has passed.
    PlayerManager StartMatch(string mode, bool more = false, System.Action atMenu = null)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        atMenu?.Invoke();
        GameModeManager.Instance.SetGameMode(mode);
        MainMenuManager.Instance.LoadSceneForGamePlay("corridors");
        EngineLoop.RunSeconds(1f);
        // an AI player, made as the tutorial makes its targets
        enemy = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
        enemy.playerId.Mediator.Id = 1;
        if (more)
        {
            second = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            second.playerId.Mediator.Id = 2;
        }
        EngineLoop.RunSeconds(12f);
        Assert.NotNull(GameManager.Instance.LocalPlayer);
        return GameManager.Instance.LocalPlayer;
    }

    static void Shoot(PlayerManager victim, PlayerManager shooter, float damage)
    {
        victim.Damage(new DamageParameters { damage = damage, originalSource = shooter.transform, sourceId = shooter.weaponManager.currentWeapon.weaponId });
    }

    static RespawningUIPanel RespawnPanel
    {
        get { return MainMenuManager.Instance.inGamePlayui.respawningUiPanel; }
    }

    // In a death match the killed player sees the respawn count-down, then comes back with full
    // health; the death is counted.
    [Fact]
    public void KilledPlayerRespawnsInADeathMatch()
    {
        PlayerManager player = StartMatch("DeathMatch");
        int deaths = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Deaths;
        Shoot(player, enemy, 2000f);
        EngineLoop.RunSeconds(1f);
        Assert.False(player.IsAlive());
        Assert.Equal(1, player.playerMissionProgress.NoOfDeaths);
        Assert.Equal(deaths + 1, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Deaths);
        Assert.True(RespawnPanel.gameObject.activeInHierarchy);
        Assert.StartsWith("00:1", RespawnPanel.respawningText.text);
        EngineLoop.RunSeconds(17f);
        Assert.True(player.IsAlive());
        Assert.False(RespawnPanel.gameObject.activeInHierarchy);
        Assert.Equal(100f, player.playerHealth.Health);
    }

    // The respawn button wakes 2 s after the panel opens and brings the player back at once.
    [Fact]
    public void RespawnButtonSkipsTheCountDown()
    {
        PlayerManager player = StartMatch("DeathMatch");
        Shoot(player, enemy, 2000f);
        EngineLoop.RunSeconds(1f);
        Assert.False(RespawnPanel.respawnButton.interactable);
        EngineLoop.RunSeconds(1.5f);
        Assert.True(RespawnPanel.respawnButton.interactable);
        RespawnPanel.RespawnButtonPressed();
        EngineLoop.RunSeconds(1f);
        Assert.True(player.IsAlive());
        Assert.False(RespawnPanel.gameObject.activeInHierarchy);
        // for a moment after coming back the player takes no damage
        Shoot(player, enemy, 100f);
        Assert.Equal(100f, player.playerHealth.Health);
        EngineLoop.RunSeconds(2f);
        Shoot(player, enemy, 100f);
        Assert.Equal(90f, player.playerHealth.Health, 1);
    }

    // A pro-pack's kevlar takes most of a hit: the health loses 0.4 of it.
    [Fact]
    public void KevlarSoftensHits()
    {
        PlayerManager player = StartMatch("DeathMatch", false, () => torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased = true);
        Assert.True(player.propackEffector.IsProPackAvailable());
        Shoot(player, enemy, 100f);
        Assert.Equal(96f, player.playerHealth.Health, 1);
        Assert.Equal(90f, player.playerHealth.KevlarHealth, 1);
    }

    // Survival has no respawning: the dead player waits for the round's end.
    [Fact]
    public void NoRespawnInSurvival()
    {
        PlayerManager player = StartMatch("SurvivalMatch");
        Shoot(player, enemy, 2000f);
        EngineLoop.RunSeconds(20f);
        Assert.False(player.IsAlive());
        Assert.False(RespawnPanel.respawnButton.gameObject.activeSelf);
    }

    // Hardcore doubles what a hit takes (a tenth of the weapon's damage).
    [Fact]
    public void HardcoreDoublesDamage()
    {
        PlayerManager player = StartMatch("HardcoreMode");
        Shoot(player, enemy, 100f);
        Assert.Equal(80f, player.playerHealth.Health, 1);
    }

    // The local player's kills: counted for the match and the profile, and announced: first blood, then a double kill queued behind it.
    [Fact]
    public void KillsAreCreditedAndAnnounced()
    {
        PlayerManager player = StartMatch("DeathMatch", true);
        int kills = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Kills;
        Shoot(enemy, player, 2000f);
        EngineLoop.RunSeconds(0.5f);
        Assert.False(enemy.IsAlive());
        Assert.Equal(1, player.playerMissionProgress.NoOfKills);
        Assert.Equal(kills + 1, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Kills);
        Assert.True(InGameEvents.Instance.inGamePlayEvents.activeSelf);
        Assert.Equal("FIRST BLOOD", InGameEvents.Instance.inGamePlayEventImage.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Shoot(second, player, 2000f);
        Assert.Equal(2, player.playerMissionProgress.NoOfKills);
        Assert.Contains("Double Kill", InGameEvents.Instance.eventList);
    }

    // With no round time set, the trial maze's round lasts 2 s of the clock: lets it run out.
    static void RunOutTheRound()
    {
        System.Threading.Thread.Sleep(2500);
        EngineLoop.RunSeconds(1f);
    }

    // When the round time runs out the winner by kills gets the victory scoreboard with the rows by
    // kills, and the victory rewards are claimed and saved: XP per kill plus the victory XP, cash and
    // gold; the mission credits are refilled for the next round.
    [Fact]
    public void RoundEndShowsTheScoreboardAndPaysTheRewards()
    {
        PlayerManager player = StartMatch("DeathMatch", false, () => Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.roundTime = 0);
        Shoot(enemy, player, 2000f);
        torrelio.ui.mazemilitia.GameData data = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata;
        int xp = data.Experience, cash = data.Cash, gold = data.Gold, games = data.GamesPlayed, victories = data.Victories;
        RunOutTheRound();
        EngineLoop.RunSeconds(2f);
        ScoreboardPanel scoreboard = MainMenuManager.Instance.scoreboardPanel;
        Assert.True(scoreboard.gameObject.activeInHierarchy);
        Assert.True(scoreboard.rewardPanel.IsGameVictory);
        Assert.Equal(2, scoreboard.containerTransform.childCount);
        // the reward page opens by itself and claims
        EngineLoop.RunSeconds(5f);
        Assert.True(scoreboard.rewardPanel.gameObject.activeInHierarchy);
        Assert.Equal(xp + 2 * 1 + 8, data.Experience);
        Assert.Equal(cash + 50, data.Cash);
        Assert.Equal(gold + 10, data.Gold);
        Assert.Equal(games + 1, data.GamesPlayed);
        Assert.Equal(victories + 1, data.Victories);
        // the next round starts with the match's mission credits
        Assert.Equal(Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.missionCredits, CurrencyManager.Instance.MissionCredits);
        Assert.Equal("800", MainMenuManager.Instance.inGamePlayui.missionCreditText.text);
        // then the next round starts: the scoreboard closes and the match's scores start again
        EngineLoop.RunSeconds(12f);
        Assert.False(scoreboard.gameObject.activeInHierarchy);
        Assert.Equal(0, player.playerMissionProgress.NoOfKills);
        Assert.True(player.IsAlive());
    }

    // Hardcore pays half the rewards.
    [Fact]
    public void HardcorePaysHalfTheRewards()
    {
        PlayerManager player = StartMatch("HardcoreMode", false, () => Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.roundTime = 0);
        Shoot(enemy, player, 2000f);
        torrelio.ui.mazemilitia.GameData data = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata;
        int xp = data.Experience, cash = data.Cash, gold = data.Gold;
        RunOutTheRound();
        EngineLoop.RunSeconds(7f);
        Assert.Equal(xp + (2 * 1 + 8) / 2, data.Experience);
        Assert.Equal(cash + 50 / 2, data.Cash);
        Assert.Equal(gold + 10 / 2, data.Gold);
    }

    // With the pro-pack on, walking onto a dead opponent offers its gun by the opponent's name; taking it
    // puts the gun in hand with its ammo.
    [Fact]
    public void WalkingOntoADeadOpponentOffersItsGun()
    {
        PlayerManager player = StartMatch("DeathMatch", false, () => torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasProPackActivated = true);
        enemy.weaponManager.OnWeaponRequested("AKM");
        enemy.transform.position = player.transform.position + player.transform.forward * 3f;
        Shoot(enemy, player, 2000f);
        EngineLoop.RunSeconds(1f);
        InGamePlayUi ui = MainMenuManager.Instance.inGamePlayui;
        Assert.False(ui.gunPickupMenu.activeSelf);

        CnControls.CnInputManager.SetAxis("CnVertical", 1f);
        EngineLoop.RunSeconds(1f);
        CnControls.CnInputManager.SetAxis("CnVertical", 0f);
        Assert.True(ui.gunPickupMenu.activeSelf);
        Assert.Equal(enemy.playerId.PlayerName, ui.deadPlayerNameText.text);
        ui.PickupGun();
        EngineLoop.RunSeconds(1f);
        Assert.Equal("AKM", player.weaponManager.currentWeapon.weaponName);
        Assert.Equal(30, player.weaponManager.currentWeapon.CurrentAmmo);
        Assert.Equal(90, player.weaponManager.currentWeapon.TotalAmmo);
    }

    // Walks the player up to the exit gate and into it.
    static GateController WalkIntoTheGate(PlayerManager player)
    {
        GateController gate = Live<GateController>();
        player.transform.position = gate.transform.position - player.transform.forward * 4f + Vector3.up;
        EngineLoop.RunSeconds(0.5f);
        CnControls.CnInputManager.SetAxis("CnVertical", 1f);
        EngineLoop.RunSeconds(1f);
        CnControls.CnInputManager.SetAxis("CnVertical", 0f);
        return gate;
    }

    // In survival the gate stays shut while an opponent lives; when the last one falls the player
    // is told to reach it, and crossing it wins the round and swings the door open; the round ends
    // with the victory scoreboard and its rewards, and the next round starts with the gate shut.
    [Fact]
    public void LastOneStandingWinsAtTheGate()
    {
        PlayerManager player = StartMatch("SurvivalMatch");
        GateController gate = WalkIntoTheGate(player);
        Assert.Equal("You must kill all the opponents to open Gate", MainMenuManager.Instance.inGamePlayui.notificationText.text);
        Assert.False(player.HasWonRound());
        Shoot(enemy, player, 2000f);
        Assert.Equal("Now you can reach target", MainMenuManager.Instance.inGamePlayui.notificationText.text);
        WalkIntoTheGate(player);
        Assert.True(player.HasWonRound());
        int cash = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash;
        EngineLoop.RunSeconds(7f);
        Assert.Equal(270f, gate.gateDoors.localEulerAngles.y, 1);
        Assert.Equal(1, player.playerMissionProgress.NoOfWins);
        EngineLoop.RunSeconds(3f);
        Assert.True(MainMenuManager.Instance.scoreboardPanel.rewardPanel.IsGameVictory);
        EngineLoop.RunSeconds(18f);
        Assert.Equal(cash + 50, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash);
        Assert.False(MainMenuManager.Instance.scoreboardPanel.gameObject.activeInHierarchy);
        Assert.Equal(0f, gate.gateDoors.localEulerAngles.y, 1);
    }

    // After the death camera's pull-back the dead player's camera spectates from above and roams
    // with the stick: pushed forward it moves along its view, down toward the player it follows.
    [Fact]
    public void CameraRoamsAfterDeath()
    {
        PlayerManager player = StartMatch("SurvivalMatch");
        Shoot(player, enemy, 2000f);
        EngineLoop.RunSeconds(3f);
        Transform camera = player.GetCurrentCamera();
        float height = camera.position.y;
        CnControls.CnInputManager.SetAxis("CnVertical", 1f);
        EngineLoop.RunSeconds(1f);
        CnControls.CnInputManager.SetAxis("CnVertical", 0f);
        Assert.True(camera.position.y < height - 0.5f);
    }

    // The LAN host picks survival (whose rules let the gate open) on the third map (forest), whose
    // gate is the double push door: crossing it swings both doors open and takes their colliders
    // away; the next round shuts it again.
    [Fact]
    public void DoublePushDoorOpensAndClosesAgain()
    {
        LanTests.OpenLan();
        com.ixnenor.mazemilitia.UIManager ui = com.ixnenor.mazemilitia.UIManager.Instance;
        ui.lan_CreateJoinPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
        ui.lan_ModeSelectPanel.OnGamemodeShieldImage("SurvivalMatch");
        ui.lan_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        ui.lan_GameDataSetPanel.PlusMapNumber(2);
        ui.lan_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
        ui.lan_PlayerListPanel.OnJoinedButtonClicked();
        EngineLoop.RunSeconds(20f);
        GateController gate = WalkIntoTheGate(GameManager.Instance.LocalPlayer);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(GateController.GateType.DoublePushDoor, gate.gateType);
        Assert.True(GameManager.Instance.LocalPlayer.HasWonRound());
        Assert.Equal(270f, gate.leftDoor.localEulerAngles.y, 1);
        Assert.Equal(90f, gate.rightDoor.localEulerAngles.y, 1);
        Assert.False(gate.leftDoor.GetComponent<Collider>().enabled);
        // the scoreboard's count-down restarts the round, the player back at a spawn point
        EngineLoop.RunSeconds(25f);
        Assert.False(GameManager.Instance.LocalPlayer.HasWonRound());
        Assert.Equal(0f, gate.leftDoor.localEulerAngles.y, 1);
        Assert.True(gate.rightDoor.GetComponent<Collider>().enabled);
    }
}
