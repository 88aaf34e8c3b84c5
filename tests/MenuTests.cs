/*
 * Boots the main menu from chosen saved preferences and checks what it shows and saves: car choice
 * and locks, level from XP, control type, bot count, volume, name, upgrades, consent, play and
 * cancel, and exit. Input goes through MainMenu methods or through Do command lines. Results are
 * read from PlayerPrefs, the shown texts and the captured log. The first test also reloads the
 * menu to check that the services it creates exist only once.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsTheSavedChoicesAndCreatesServicesOnce()
    {
        // 2500 XP shows level 6, and Consent 0 brings up the privacy panel with the ad toggle off.
        PlayerPrefs.SetInt("XP", 2500);
        PlayerPrefs.SetInt("CarType", 1);
        PlayerPrefs.SetString("PlayerName", "Zed");
        PlayerPrefs.SetFloat("volume", 0.5f);
        PlayerPrefs.SetInt("ControlType", 1);
        PlayerPrefs.SetInt("Consent", 0);
        MainMenu menu = Menu();
        Assert.NotNull(GameObject.Find("Privacy"));
        Assert.False(menu.adToggle.isOn);
        Assert.Equal("Racer", Shown("CarName"));
        Assert.Equal("SELECTED", Shown("Selected"));
        Assert.False(menu.lockIcon.enabled);
        Assert.Equal("LEVEL : 6", Shown("Level"));
        Assert.Equal("Zed", Shown("Name"));
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal("touch and drag anywhere on the screen to drive", Shown("ControlHint"));
        Assert.Equal(3, menu.upgradeHolder.childCount);
        Assert.Equal("Skidmark", menu.skidmarkDisplay.sprite.name);
        // The starting custom bot count lies between 6 and 15.
        Assert.InRange(int.Parse(Shown("Bots")), 6, 15);
        Assert.True(MatchDataTransfer.fireBaseInitialized);
        float shine = menu.shinePivot.anchoredPosition.x;
        // Analytics starts later than the menu: it is not logged at boot but is logged within half
        // a second, while the shine strip moves right.
        Assert.DoesNotContain("GameAnalytics initialized", Log);
        Wait(0.5f);
        Assert.Contains("GameAnalytics initialized", Log);
        Assert.True(menu.shinePivot.anchoredPosition.x > shine);

        // Reloading the menu must not show the privacy panel again or duplicate any service or the
        // music source.
        SceneManager.LoadScene("Menu");
        Wait(0.1f);
        Assert.Null(GameObject.Find("Privacy"));
        Assert.Single(Object.FindObjectsOfType<CustomNetworkManager>());
        Assert.Single(Object.FindObjectsOfType<ADDisplay>());
        Assert.Single(Object.FindObjectsOfType<FacebookEnabler>());
        Assert.Single(Object.FindObjectsOfType<GameAnalyticsSDK.GameAnalytics>());
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.tag == "Music");
    }

    [Fact]
    public void DragOrbitsTheCameraThenItTurnsOnTheSameWayWithPitchClamped()
    {
        MainMenu menu = Menu();
        float start = menu.camBed.eulerAngles.y;
        menu.VeiwPortTrigger(true);
        // A small negative X drag turns the camera bed by more than -5 degrees over 0.2 seconds,
        // and the large negative Y clamps the pitch at 80.
        Input.SetAxis("Mouse X", -0.1f);
        Input.SetAxis("Mouse Y", -100);
        Wait(0.2f);
        float dragged = menu.camBed.eulerAngles.y;
        Assert.True(Mathf.DeltaAngle(start, dragged) < -5);
        Assert.Equal(80, menu.camBed.eulerAngles.x, 2);
        // After release the yaw holds for half a second, then keeps turning the same way.
        menu.VeiwPortTrigger(false);
        Wait(0.5f);
        Assert.Equal(dragged, menu.camBed.eulerAngles.y, 2);
        Wait(2);
        Assert.True(Mathf.DeltaAngle(dragged, menu.camBed.eulerAngles.y) < -0.5f);
    }

    [Fact]
    public void ScrollingWrapsAndOnlyUnlockedCarsAreSaved()
    {
        // 400 XP unlocks the Racer but not the Beast, which needs level 5.
        PlayerPrefs.SetInt("XP", 400);
        MainMenu menu = Menu();
        menu.ScrollCar(1);
        Assert.Equal("Racer", Shown("CarName"));
        Assert.Equal(1, PlayerPrefs.GetInt("CarType"));
        menu.ScrollCar(1);
        Assert.Equal("Beast", Shown("CarName"));
        Assert.Equal("Unlocks at level : 5", Shown("UnlockStatus"));
        Assert.True(menu.lockIcon.enabled);
        // A locked car is shown with its unlock level but is not saved, so CarType stays 1.
        Assert.Null(Shown("Selected"));
        Assert.Equal(1, PlayerPrefs.GetInt("CarType"));
        // Scrolling past the Beast wraps to the Rookie, and scrolling back returns to the Beast.
        menu.ScrollCar(1);
        Assert.Equal("Rookie", Shown("CarName"));
        menu.ScrollCar(-1);
        Assert.Equal("Beast", Shown("CarName"));
        Assert.Contains("CarSound plays Engine", Log);
    }

    [Fact]
    public void LevelAndProgressComeFromSavedXP()
    {
        PlayerPrefs.SetInt("XP", 150);
        MainMenu menu = Menu();
        Assert.Equal("LEVEL : 2", Shown("Level"));
        // 150 XP is level 2, with 50 of its 300 XP done.
        Assert.Equal(50f / 300f, menu.levelProgress.fillAmount, 4);
    }

    [Fact]
    public void ControlTypeIsSavedWithItsHintAndUnknownTypesChangeNothing()
    {
        MainMenu menu = Menu();
        menu.ChangeControlType(2);
        Assert.Equal(2, PlayerPrefs.GetInt("ControlType"));
        Assert.Equal("touch on left to brake, right for gas and tilt to steer", Shown("ControlHint"));
        // The unknown type 7 leaves the saved type and the hint unchanged.
        menu.ChangeControlType(7);
        Assert.Equal(2, PlayerPrefs.GetInt("ControlType"));
        Assert.Equal("touch on left to brake, right for gas and tilt to steer", Shown("ControlHint"));
    }

    [Fact]
    public void CustomBotCountStaysWithinItsLimits()
    {
        MainMenu menu = Menu();
        // The count is clamped to the range 6 to 16.
        menu.IncrementBots(100);
        Assert.Equal("16", Shown("Bots"));
        menu.IncrementBots(-100);
        Assert.Equal("6", Shown("Bots"));
        menu.IncrementBots(1);
        Assert.Equal("7", Shown("Bots"));
    }

    [Fact]
    public void VolumeIsSavedAndApplied()
    {
        Menu();
        Do("slide Volume 0.3");
        Do("MainMenu.VolumeChanged");
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("volume"));
        Assert.Equal(0.3f, AudioListener.volume);
    }

    [Fact]
    public void NameIsSavedAndShownButAnEmptyFieldIsIgnored()
    {
        Menu();
        Do("type NameField Bob");
        Do("MainMenu.NameChanged");
        // Committing an empty field leaves the saved and shown name as Bob.
        Do("type NameField");
        Do("MainMenu.NameChanged");
        Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Bob", Shown("Name"));
    }

    [Fact]
    public void UnlockedUpgradesAreSelectedLockedOnesAreNot()
    {
        MainMenu menu = Menu();
        // Selector 3 is locked, so Neon stays 0, while selector 2 selects red neon and shows the
        // projector with that material.
        Do("UpgradeSelector#3.Select");
        Assert.Equal(0, PlayerPrefs.GetInt("Neon"));
        Assert.False(menu.neonProjector.activeSelf);
        Do("UpgradeSelector#2.Select");
        Assert.Equal(1, PlayerPrefs.GetInt("Neon"));
        Assert.Equal("Red neon", menu.neonDisplay.sprite.name);
        Assert.True(menu.neonProjector.activeSelf);
        Assert.Equal("Red neon", menu.neonProjector.GetComponent<Projector>().material.name);
        // Disabling the attachment saves 0 and hides the projector.
        menu.DisableAttachment("Neon");
        Assert.Equal(0, PlayerPrefs.GetInt("Neon", -1));
        Assert.False(menu.neonProjector.activeSelf);
    }

    [Fact]
    public void AgreementSavesConsentAndLaterAdRequestsAreNonPersonalised()
    {
        MainMenu menu = Menu();
        // Refusing consent saves 0 and logs False, and later ad requests carry npa 1 with consent
        // string 0.
        Do("toggle AdToggle false");
        menu.Agreement();
        Assert.Equal(0, PlayerPrefs.GetInt("Consent", 1));
        Assert.Contains("Unity Ads GDPR consent False", Log);
        MatchDataTransfer.playedFirstGame = true;
        Wait(0.1f);
        menu.BeforePlayInterstital(false);
        Wait(0.1f);
        Assert.Contains("interstitial 'interstitial-unit' requested with npa 1, gdpr_required True, gdpr_consent_string 0", Log);
        menu.PrivacyPolicy();
        Assert.Contains("OpenURL: " + menu.privacyURL, Log);
    }

    [Fact]
    public void PlayShowsLoadingCanBeCancelledAndCustomPlayUsesTheChosenBots()
    {
        MainMenu menu = Menu();
        // Plain play picks 6 to 9 bots and shows the loading panel; cancelling leaves the menu in
        // place after three seconds.
        menu.BeforePlayInterstital(false);
        Assert.InRange(MatchDataTransfer.noOfBots, 6, 9);
        Assert.True(menu.gameLoadingPanel.activeSelf);
        Assert.Equal("Looking for a game...", Shown("Status"));
        Assert.True(menu.cancelBTN.interactable);
        menu.CancelGame();
        Wait(3);
        Assert.False(menu.gameLoadingPanel.activeSelf);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // Custom play with the clamped 16 bots yields 17 entries.
        menu.IncrementBots(100);
        menu.QuickPlay(true);
        Wait(3);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(17, Find<MatchManager>().playersInGame.Count);
    }

    [Fact]
    public void ExitQuitsAndUISoundPlaysTheClip()
    {
        MainMenu menu = Menu();
        bool quit = false;
        Action quitting = () => quit = true;
        Application.quitting += quitting;
        // Exit must raise Application.quitting, and the handler is removed before the assert.
        menu.Exit();
        Application.quitting -= quitting;
        Assert.True(quit);
        Do("MainMenu.PlayUISound Click");
        Assert.Contains("UISound plays Click", Log);
    }
}
