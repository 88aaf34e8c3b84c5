/*
 * Checks the in-match HUD: combo and level XP, notices, hit markers, gun icons, the closing
 * countdown, the offline return to the menu, and touch and tilt input. Each test either starts a
 * full match with Play or loads the Game scene from the menu through GameScene, where no host is
 * ever reached. It then steps frames and reads the result through Shown, Notices, the HUD's
 * private currentXP and the captured log.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class HudTests : GameTest
{
    // The match scene as a client sees it before any host is reached.
    static HudController GameScene()
    {
        Menu();
        SceneManager.LoadScene("Game");
        // One short wait lets the newly loaded scene start before its HUD is looked up.
        Wait(0.1f);
        return Find<HudController>();
    }

    /// <summary>
    /// Reads the label of every live Notifier, so a notice counts as shown until its object is
    /// destroyed.
    /// </summary>
    static string[] Notices() => Object.FindObjectsOfType<Notifier>().Select(n => n.label.text).ToArray();

    [Fact]
    public void AClientIsToldWhoHostsTheGame()
    {
        GameScene();
        // Setting hostName and waiting one step is enough for the info line to show the name in
        // the highlight colour.
        Find<MatchManager>().hostName = "Hoster";
        Wait(0.1f);
        Assert.Equal("This Game is hosted by <color=#FFCC00>Hoster</color> ", Shown("InfoText"));
    }

    [Fact]
    public void KillsWithinTheWindowMakeCombosAndMultiplyXP()
    {
        Play(6);
        HudController hud = Find<HudController>();
        Assert.Equal(1, hud.health.fillAmount);
        // Two kills with no frames between them fall inside the combo window.
        hud.PowerNotifierKill("Bot A");
        hud.PowerNotifierKill("Bot B");
        Wait(0.1f);
        Assert.Equal("XPx2", hud.xpDisplay.label.text);
        Assert.Contains("Double Kill 2 xXP", Notices());
        Assert.Contains("You killed Bot B", Notices());
        // The expected total is 50 + 100 + 2 * 20 = 190.
        Assert.Equal(50 + 100 + 2 * 20, Private<int>(hud, "currentXP"));
        Assert.Contains("Double Kill", Log);
        // After two seconds the combo display has faded to alpha 0, and a lone kill adds only 50,
        // taking XP from 190 to 240.
        Wait(2);
        Assert.Equal(0, hud.xpDisplay.GetComponent<CanvasGroup>().alpha);
        hud.PowerNotifierKill("Bot C");
        Assert.Equal(240, Private<int>(hud, "currentXP"));
    }

    [Fact]
    public void ReachingALevelPromotesWithABonus()
    {
        // Starting from 50 saved XP, a single kill is enough to reach level 2.
        PlayerPrefs.SetInt("XP", 50);
        Play(6);
        HudController hud = Find<HudController>();
        hud.PowerNotifierKill("Bot A");
        Assert.Equal("Level 2 : ", Shown("LevelText") ?? hud.currentLevelText.text);
        Assert.False(hud.progressHolder.activeSelf);
        Assert.Contains("Level up!", Notices());
        // 120 XP is 20 into level 2, whose span is 300, so the bar reads 20/300; the progress
        // holder stays hidden for about a second after the promotion.
        Assert.Equal(120, Private<int>(hud, "currentXP"));
        Assert.Equal(20f / 300f, hud.levelBar.fillAmount, 4);
        Wait(1.1f);
        Assert.True(hud.progressHolder.activeSelf);
    }

    [Fact]
    public void NoticesForBeingKilledPowerUpsHitsAndWinsGoAway()
    {
        Play(6);
        HudController hud = Find<HudController>();
        hud.PowerNotifierPlayerKill("Bot A");
        hud.PowerNotifierPowerUp(PowerUp.PowerUpTypes.Rocket);
        hud.PlayerWin();
        Transform cam = Find<CameraController>().transform;
        // The marker's target lies 10 units to the camera's right, which the HUD turns into a z
        // rotation of 270 degrees.
        hud.CreateHitMarker(cam.position + cam.rotation * Vector3.right * 10);
        Assert.Equal(270, Find<HitMarker>().transform.localRotation.eulerAngles.z, 1);
        Assert.Equal(new[] { "Killed by Bot A", "Rocket picked up", "You won!", "Level up!" }, Notices());
        // Expected XP is 5 + 200 + 20 = 225, and the win also produces the fourth notice, a level
        // up.
        Assert.Equal(5 + 200 + 20, Private<int>(hud, "currentXP"));
        Assert.NotNull(Find<HitMarker>());
        // The hit marker is gone after 1.1 seconds, and two more seconds clear every notice.
        Wait(1.1f);
        Assert.Null(Find<HitMarker>());
        Wait(2);
        Assert.Empty(Notices());
    }

    [Fact]
    public void GunIconsFollowTheWeaponAndBlinkOnAShot()
    {
        HudController hud = GameScene();
        Assert.NotNull(GameObject.Find("PistolIcon"));
        hud.NewGun("Sniper");
        Assert.Equal(new[] { "SniperIcon" }, hud.gunBlinker.Where(b => b.gameObject.activeSelf).Select(b => b.name));
        hud.GunShot();
        Wait(0.5f);
        Assert.True(GameObject.Find("SniperIcon").transform.localScale.x > 1.1f);
    }

    [Fact]
    public void TheLastFifteenSecondsBlinkWithTicks()
    {
        MatchManager man = Play(6);
        // 43 seconds after Play's three-second start the timer is not yet shown; two seconds later
        // it shows the floored remaining seconds and tick sounds are logged.
        Wait(43);
        Assert.Null(GameObject.Find("Timer"));
        Wait(2);
        Assert.NotNull(GameObject.Find("Timer"));
        Assert.Equal(Mathf.FloorToInt(man.GetRemainingSeconds()).ToString(), Shown("TimeLeft"));
        Assert.Contains("plays Tick", Log);
        Assert.True(Find<HudController>().clock.fillAmount > 0.7f);
    }

    [Fact]
    public void WithoutAConnectionTheHudCountsDownAndGoesBackToTheMenu()
    {
        GameScene();
        // Without a host the HUD shows a disconnect notice and counts down; after 3.2 seconds it
        // reads 12 while the client is active but not connected.
        Assert.NotNull(GameObject.Find("Disconnecting"));
        Wait(3.2f);
        Assert.Equal("12", Shown("TimeLeft"));
        Assert.True(NetworkClient.active);
        Assert.False(NetworkClient.isConnected);
        // Thirteen more seconds end the countdown and load the Menu scene.
        Wait(13);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AnAbortedGameSavesXPButShowsNoResult()
    {
        PlayerPrefs.SetInt("XP", 30);
        HudController hud = GameScene();
        // Aborting before EndTheGame keeps the saved XP at 30 and leaves the result box hidden.
        hud.Abort();
        hud.EndTheGame(3, false);
        Assert.Equal(30, PlayerPrefs.GetInt("XP"));
        Assert.False(hud.lastBox.activeSelf);
    }

    [Fact]
    public void ComboLabelShakesAroundItsRestBlinkerPulsesRowAndFpsLabel()
    {
        HudController hud = GameScene();
        XPComboDisplay xp = hud.xpDisplay;
        RectTransform label = (RectTransform)xp.transform;
        Vector2 rest = label.anchoredPosition;
        xp.SetText("XPx3");
        xp.SetAlpha(0.5f);
        // On every shaking frame the offset from the rest position must stay within shakeDist on
        // both axes, and at least one frame must move the label.
        xp.ShakeIt(true);
        float widest = 0;
        for (int i = 0; i < 30; i++)
        {
            Wait(Scenes.Frame);
            Vector2 offset = label.anchoredPosition - rest;
            Assert.InRange(offset.x, -xp.shakeDist, xp.shakeDist);
            Assert.InRange(offset.y, -xp.shakeDist, xp.shakeDist);
            widest = Mathf.Max(widest, Mathf.Max(offset.x, offset.y));
        }
        Assert.True(widest > 0);
        // Stopping the shake returns the label to rest on the next frame without changing its text
        // or alpha.
        xp.ShakeIt(false);
        Wait(Scenes.Frame);
        Assert.Equal(rest.x, label.anchoredPosition.x);
        Assert.Equal("XPx3", xp.label.text);
        Assert.Equal(0.5f, xp.GetComponent<CanvasGroup>().alpha);

        hud.healthBlinker.Blink();
        Wait(0.5f);
        // Half a second into a blink, the health icon is scaled between 1.1 and 1.25.
        Assert.InRange(hud.healthBlinker.transform.localScale.x, 1.1f, 1.25f);

        LeaderboardTab tab = Object.Instantiate(Find<MatchManager>().leaderBoardTab).GetComponent<LeaderboardTab>();
        tab.UpdateInfo("1", "Ann", "4", "2");
        // Null arguments keep the existing fields, so only the kills change, to 5.
        tab.UpdateInfo(null, null, "5", null);
        tab.isPlayer();
        Assert.Equal("1 Ann 5 2", string.Join(" ", tab.pos.text, tab.name.text, tab.kills.text, tab.deaths.text));
        Assert.Equal(tab.bgColor, tab.bg.color);

        // Exactly one engine label exists, showing the frame time in ms and the frames per second.
        Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", EngineLoop.Labels.Single());
    }

    [Fact]
    public void JoyStickTouchGivesSteerAndForwardOrReverse()
    {
        PlayerPrefs.SetInt("ControlType", 1);
        GameScene();
        JoyStick stick = Find<JoyStick>();
        Assert.True(stick.joyBox.activeSelf);
        Assert.False(stick.steerWheelController.gameObject.activeSelf);
        // A touch at (1500, 300) gives reverse (y = -1) with steering above 0.5; dragging to (960,
        // 900) switches to forward, and releasing zeroes both axes.
        Do("touch JoyStick 1500 300");
        Assert.Equal(-1, stick.GetInput().y);
        Assert.True(stick.GetInput().x > 0.5f);
        Do("drag JoyStick 960 900");
        Assert.Equal(1, stick.GetInput().y);
        Do("release JoyStick 960 900");
        Assert.Equal(0, stick.GetInput().y);
        Assert.Equal(0, stick.GetInput().x);
    }

    [Fact]
    public void TiltSteersAndThePedalsSetForwardOrReverse()
    {
        PlayerPrefs.SetInt("ControlType", 2);
        GameScene();
        JoyStick stick = Find<JoyStick>();
        Assert.True(stick.accBox.activeSelf);
        // A tilt of 0.2 is expected to steer at 0.7, while the forced Y of -1 selects reverse.
        Do("tilt 0.2");
        Do("JoyStick.ForceSetY -1");
        Wait(0.1f);
        Assert.Equal(0.7f, stick.GetInput().x, 4);
        Assert.Equal(-1, stick.GetInput().y);
    }
}
