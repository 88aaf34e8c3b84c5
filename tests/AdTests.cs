/*
 * Drives the main menu's ad flow and checks it through the ad lines in the captured console log,
 * the time scale, the audio volume and the loading panel. Tests set
 * MatchDataTransfer.playedFirstGame before asking for play so that the interstitial path is taken.
 * They then step frames with Wait so that loads and ad callbacks can complete.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AdTests : GameTest
{
    [Fact]
    public void BannerShowsOnceLoadedAnInterstitialPrecedesALaterGameAndTheRewardedAdPauses()
    {
        MainMenu menu = Menu();
        Assert.DoesNotContain("banner shown", Log);
        // The banner appears only once frames have run, so the log is checked both before and
        // after a short wait.
        Wait(0.1f);
        Assert.Contains("Ads: banner shown", Log);
        MatchDataTransfer.playedFirstGame = true;
        menu.BeforePlayInterstital(true);
        // While the interstitial shows, time is paused and the loading panel stays hidden; after
        // the next wait time runs at 1 and the panel is shown.
        Assert.Equal(0, Time.timeScale);
        Assert.False(menu.gameLoadingPanel.activeSelf);
        Wait(0.1f);
        Assert.Equal(1, Time.timeScale);
        Assert.True(menu.gameLoadingPanel.activeSelf);
        Find<ADDisplay>().ShowAD30sNonSkippable();
        Assert.Contains("Ads: rewarded video shown", Log);
        // The rewarded video mutes the listener while it plays, and the volume returns to 1 once
        // it ends.
        Assert.Equal(0, AudioListener.volume);
        Wait(0.1f);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(2, Regex.Matches(Log, "rewarded video 'reward-unit' requested").Count);
    }

    [Fact]
    public void AFailedLoadIsRequestedAgainAndAMissingInterstitialLetsPlayStart()
    {
        MainMenu menu = Menu();
        Find<ADDisplay>().interstitialPlacementID = "";
        Find<ADDisplay>().bannerPlacementID = "";
        Find<ADDisplay>().HandleBanner(null, null);
        MatchDataTransfer.playedFirstGame = true;
        Wait(0.1f);
        menu.BeforePlayInterstital(false);
        Wait(0.2f);
        // Empty placement IDs make each load fail, and each failure asks again, so every unit is
        // requested more than once.
        Assert.True(Regex.Matches(Log, "interstitial '' requested").Count > 1);
        Assert.True(Regex.Matches(Log, "banner '' requested").Count > 1);
        // Each banner request after the first is paired with one removal, for example 4 requests
        // and 3 removals.
        Assert.Equal(Regex.Matches(Log, "banner '.*' requested").Count - 1, Regex.Matches(Log, "banner removed").Count);
        menu.CancelGame();
        // With no interstitial ready, play starts at once: time is not paused and the loading
        // panel is shown.
        menu.BeforePlayInterstital(false);
        Assert.Equal(1, Time.timeScale);
        Assert.True(menu.gameLoadingPanel.activeSelf);
    }

    [Fact]
    public void StoppedAdsRemoveTheBannerAndSkipTheInterstitial()
    {
        MainMenu menu = Menu();
        Wait(0.1f);
        Find<ADDisplay>().StopAds();
        Assert.Contains("Ads: banner removed", Log);
        MatchDataTransfer.playedFirstGame = true;
        menu.BeforePlayInterstital(false);
        Assert.Equal(1, Time.timeScale);
        Assert.True(menu.gameLoadingPanel.activeSelf);
    }

    [Fact]
    public void TheUnpaidStoreKeepsAdsOnAndAPaidReceiptStopsThem()
    {
        Menu();
        Assert.Equal(0, PlayerPrefs.GetInt("ADsRemoved", -1));
        ADRemover remover = Find<ADRemover>();
        // Buying the remove-ads product stores ADsRemoved as 1 and takes the banner down;
        // RestorePurchase then sets the flag back to 0.
        remover.ProcessPurchase(new PurchaseEventArgs(new Product(remover.removeAdsID, "test receipt")));
        Assert.Equal(1, PlayerPrefs.GetInt("ADsRemoved"));
        Assert.Contains("Ads: banner removed", Log);
        remover.RestorePurchase();
        Assert.Equal(0, PlayerPrefs.GetInt("ADsRemoved", -1));
    }
}
