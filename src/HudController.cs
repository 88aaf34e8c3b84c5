/*
 * Drives the in-match HUD of one player's car. Each frame it mirrors the car's health, the match
 * clock and the kill-combo timer, while the public methods take in events such as kills,
 * power-ups, gun changes, hit markers and the match end. Kills and wins feed XP, which is loaded
 * from and saved to PlayerPrefs under "XP" and mapped to a level by the square-root rule in
 * UpdateLevelInfo. A 15-second disconnect countdown runs from Start until SetIsConnected(true)
 * stops it. EndTheGame sets gameEnded, which freezes Update, then ShowEnding, ShowEnding2 and
 * InitiateReconnector chain through a delay and a countdown before leaving the scene.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HudController : MonoBehaviour {
    public Image health;
    public CarControllerMobile hudOf;
    public Blinker healthBlinker;
    /// <summary>
    /// Health fraction from the previous frame; a change triggers a health-bar blink.
    /// </summary>
    private float lastHealth;
    public GameObject powerNotifier, powerNotifierPowerUp;
    /// <summary>
    /// Total XP across matches; read from PlayerPrefs in Start and written back in EndTheGame.
    /// </summary>
    private int currentXP = 0;
    public Image levelBar;
    /// <summary>
    /// Level derived from currentXP, kept so UpdateLevelInfo can detect a level change.
    /// </summary>
    int level = 0;
    public Text currentLevelText;
    public GameObject progressHolder;
    public GameObject powerNotifierLevelUp, playerWonNotfier;
    public Image clock;
    MatchManager manIns;
    public GameObject pauseMenu;
    public Button continueBTN;
    public Text lastText;
    public GameObject lastBox;
    public Text hostDisconnectionText;
    public Blinker[] gunBlinker;
    /// <summary>
    /// Blinker of the active gun; stays null until SwitchGunTo gets an index inside gunBlinker.
    /// </summary>
    Blinker currentGun;
    public GameObject UIPlayer;
    AudioSource UISrc;
    public AudioClip killSFX, levelSFX, takeDamage, victory, lost, tick;
    public Blinker timeBlinker;
    public Text timeText;
    public GameObject hitMark;
    Transform myCam;
    public float comboWindow = 2f;
    /// <summary>
    /// Kill multiplier: 1 means no combo. ComboProgress raises it, and it resets when the combo
    /// window lapses.
    /// </summary>
    private int currentCombo = 1;
    /// <summary>
    /// Last whole second shown in the final countdown, so the tick plays once per second rather
    /// than once per frame.
    /// </summary>
    int lastSeconds;
    bool gameEnded;
    bool aborted;
    public bool amIaHost;
    /// <summary>
    /// Seconds shown before the next match starts; EndTheGame sets it before InitiateReconnector
    /// counts it down.
    /// </summary>
    int reconnectIn = 10;
    bool hostDisconnected;
    public Text continueText;

    /// <summary>
    /// Seconds left to chain another kill; refilled to comboWindow on each kill and drained in
    /// Update.
    /// </summary>
    float comboMakingCounter;
    public AudioClip[] comboSounds;
    public string[] comboTexts;
    public AudioSource comboSRC;
    public GameObject comboSplash;
    public XPComboDisplay xpDisplay;
    AudioSource musicSRC;

    public Blinker startDisconnectBlinker;
    /// <summary>
    /// If this is already true when Start runs, the disconnect countdown never starts.
    /// </summary>
    bool isConnected;
    /// <summary>
    /// Handle of the StartDisconnect coroutine, kept so SetIsConnected can stop it.
    /// </summary>
    Coroutine lastStartCoroutine;

    /// <summary>
    /// Passing false only records the flag. Passing true also hides the disconnect warning, stops
    /// the pending countdown and calls DoTheReconnect(false) on the network manager.
    /// </summary>
    public void SetIsConnected(bool passed) {
        isConnected = passed;
        //Stop the disconnect coroutine as we are connected now
        if (passed) {
            startDisconnectBlinker.gameObject.SetActive(false);
            // Null when this runs before Start or when Start saw the connection already up.
            if(lastStartCoroutine !=null) {
                StopCoroutine(lastStartCoroutine);
            }
            CustomNetworkManager cnm = FindObjectOfType<CustomNetworkManager>();
            cnm.DoTheReconnect(false);
        }
    }

    ADDisplay adDisplayer;

    // Use this for initialization
    void Start() {
        adDisplayer = FindObjectOfType<ADDisplay>();
        // Keeps the screen awake during the match.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        myCam = FindObjectOfType<CameraController>().transform;
        currentXP = PlayerPrefs.GetInt("XP", 0);
        // Level is computed here before UpdateLevelInfo, so the stored XP does not count as a
        // fresh promotion.
        level = (int)(Mathf.Sqrt(currentXP) * 0.1f);
        // UI sounds play from a spawned instance of the UIPlayer prefab.
        UISrc = Instantiate(UIPlayer).GetComponent<AudioSource>();
        if (GameObject.FindWithTag("Music")) {
            musicSRC = GameObject.FindWithTag("Music").GetComponent<AudioSource>();
            // Music is halved during the match; EndTheGame restores full volume.
            musicSRC.volume = 0.5f;
        }
        UpdateLevelInfo();
        if (!isConnected) {
            lastStartCoroutine = StartCoroutine(StartDisconnect());
        }

        // The match starts with the pistol icon shown (gunBlinker index 3).
        NewGun("Pistol");
    }



    public void PlayerUIClip(AudioClip it) {

        // Clips that arrive before Start has created the UI source are dropped.
        if (!UISrc)
            return;

        UISrc.PlayOneShot(it);

    }


    /// <summary>
    /// Level L needs 100·L² XP, so the level is floor(sqrt(XP)/10). For example, 2500 XP gives
    /// level 5, shown as "Level 6", and the bar fills (2500 − 2500)/(3600 − 2500) = 0.
    /// </summary>
    public void UpdateLevelInfo() {
        //Get Current Level

        int tempLevel = (int)(Mathf.Sqrt(currentXP) * 0.1f);
        // Promoted grants bonus XP, which calls back into this method. The nested call sees the
        // new level and only redraws, unless the bonus crosses another threshold.
        if (tempLevel != level) {
            level = tempLevel;
            PlayerUIClip(levelSFX);
            Promoted();
        }

        float netNxtLevelXp = 100 * (level + 1) * (level + 1);
        float netCurrentLevelXp = 100 * (level) * (level);

        currentLevelText.text = "Level " + (level + 1).ToString() + " : ";
        float curLvlXP = currentXP - netCurrentLevelXp;

        float lvlXpReq = (netNxtLevelXp - netCurrentLevelXp);
        float percentageForNextLevel = curLvlXP / lvlXpReq;

        levelBar.fillAmount = percentageForNextLevel;


    }

    public void IncrementXP(int amount) {
        currentXP += amount;
        UpdateLevelInfo();
    }

    public void CreateHitMarker(Vector3 passedPos) {
        // The marker is parented to the HUD and handed the hit position and the camera transform;
        // the damage sound plays with it.
        GameObject hit = Instantiate(hitMark);
        hit.transform.SetParent(transform);
        hit.transform.localScale = Vector3.one;
        hit.transform.localPosition = Vector3.one;
        hit.GetComponent<HitMarker>().InitiateHit(passedPos,myCam.transform);

        PlayerUIClip(takeDamage);

    }

    // Update is called once per frame
    void Update() {
        // After EndTheGame nothing here runs, so the health, clock and combo displays freeze.
        if (gameEnded)
            return;
        if (hudOf) {
            // Health is read as a 0–100 value. For example, 40 gives 0.4: a bar 40% full, tinted
            // between red and green.
            float percent = hudOf.GetHealth() / 100f;
            if (percent != lastHealth) {
                healthBlinker.Blink();
            }
            lastHealth = percent;

            health.fillAmount = percent;
            health.color = Color.Lerp(Color.red, Color.green, percent);

            if (manIns) {
                clock.fillAmount = manIns.GetTimeProgress();

                int secs = Mathf.FloorToInt(manIns.GetRemainingSeconds());
                // In the last 15 seconds the number is shown and ticks once each time the whole
                // second changes.
                if (secs <= 15) {
                    if (lastSeconds != secs) {
                        lastSeconds = secs;
                        timeBlinker.gameObject.SetActive(true);
                        timeText.text = secs.ToString();
                        timeBlinker.Blink();
                        PlayerUIClip(tick);
                    }
                }

                if (secs > 15 || gameEnded) {
                    timeBlinker.gameObject.SetActive(false);
                }
            } else {
                // The match manager may not exist yet, so it is looked up each frame until found.
                manIns = FindObjectOfType<MatchManager>();
            }


            // The combo window drains every frame; once it is empty the multiplier falls back to
            // 1.
            comboMakingCounter -= Time.deltaTime;
            if (comboMakingCounter <= 0) {
                comboMakingCounter = 0;
                currentCombo = 1;
            }
            if (currentCombo > 1) {
                // The combo label fades with the time left; for example, 1 s left of a 2 s window
                // gives alpha 0.5.
                xpDisplay.SetAlpha( (comboMakingCounter/ comboWindow));
                xpDisplay.SetText("XPx" + currentCombo.ToString());
                xpDisplay.ShakeIt(true);
            } else {
                xpDisplay.SetAlpha(0f);
                xpDisplay.ShakeIt(false);
            }

        }
    }

    public void SetHudCar(CarControllerMobile passed) {
        hudOf = passed;
    }

    public void PowerNotifierKill(string nameOfKilled) {
        GameObject currentPowerN = Instantiate(powerNotifier, Vector3.zero, Quaternion.identity);
        currentPowerN.transform.SetParent(transform, false);

        // The plain kill sound plays only for an unchained kill; chained kills get a combo sound
        // in ComboProgress instead.
        if (currentCombo == 1) {
            PlayerUIClip(killSFX);            
        }

        // ComboProgress runs before the XP award, so this kill already counts at the raised
        // multiplier: a second kill inside the window gives 50 × 2 = 100 XP.
        ComboProgress();
        currentPowerN.SendMessage("EnemyKilled", nameOfKilled);
        IncrementXP(50 * currentCombo);
        // Each kill restarts the full window for the next one.
        comboMakingCounter = comboWindow;
    }
    public void PowerNotifierPlayerKill(string nameOfKilled) {
        GameObject currentPowerN = Instantiate(powerNotifier, Vector3.zero, Quaternion.identity);
        currentPowerN.transform.SetParent(transform, false);

        currentPowerN.SendMessage("PlayerKilled", nameOfKilled);
        // A small award scaled by the combo reached; after it the combo is broken and the device
        // vibrates.
        IncrementXP(5 * currentCombo);
        comboMakingCounter = 0f;
        currentCombo = 1;
        Handheld.Vibrate();
    }

    public void PowerNotifierPowerUp(PowerUp.PowerUpTypes type) {
        GameObject currentPowerN = Instantiate(powerNotifierPowerUp, Vector3.zero, Quaternion.identity);
        currentPowerN.transform.SetParent(transform, false);

        currentPowerN.SendMessage("PowerUpNotifier", type);
    }

    /// <summary>
    /// Hides the progress bar while the level-up notice shows, grants 20 × combo bonus XP, and
    /// restores the bar one second later through Invoke, which finds EnableProgress by name.
    /// </summary>
    void Promoted() {
        //Show the Shiny XP Level Promotion
        progressHolder.SetActive(false);
        GameObject currentPowerN = Instantiate(powerNotifierLevelUp, Vector3.zero, Quaternion.identity);
        currentPowerN.transform.SetParent(transform, false);
        IncrementXP(20 * currentCombo);
        Invoke("EnableProgress", 1);
    }


    public void PlayerWin() {
        //Hide the progress bar
        progressHolder.SetActive(false);
        //Show the win box
        GameObject currentPowerN = Instantiate(playerWonNotfier, Vector3.zero, Quaternion.identity);
        currentPowerN.transform.SetParent(transform, false);

        // The win bonus is 200 XP per combo step.
        IncrementXP(200 * currentCombo);
    }

    public void ComboProgress() {
        // Only kills that arrive while the window is still open extend the combo.
        if (comboMakingCounter > 0) {
            currentCombo++;

            //Pick Sound
            int j = Mathf.Clamp(currentCombo - 2, 0, comboSounds.Length - 1);

            //Display Text
            GameObject currentCP = Instantiate(comboSplash);
            currentCP.transform.SetParent(transform, false);
            currentCP.transform.localScale = Vector3.one;
            // The sound index is combo − 2 clamped to the sound list, and the text index is that
            // value clamped again to the text list. For example, combo 5 with three sounds gives
            // index 2.
            int k = Mathf.Clamp(j,0,comboTexts.Length-1);

            string pass = comboTexts[k] + " "  + currentCombo.ToString() + " xXP";
            currentCP.SendMessage("Combo", pass);

            // Stopping first cuts off the previous combo sound, so chained kills don't overlap.
            comboSRC.Stop();
            comboSRC.PlayOneShot(comboSounds[j]);
        }
    }

    void EnableProgress() {
        progressHolder.SetActive(true);
    }

    public void ShowEnding() {
        // The continue button is disabled, and the ending flow resumes 3 seconds later in
        // ShowEnding2.
        continueBTN.interactable = false;
        MatchDataTransfer.firstMatchDone = true;
        Invoke("ShowEnding2", 3f);
        
        
    }

    void ShowEnding2() {
        CustomNetworkManager cnm = FindObjectOfType<CustomNetworkManager>();
        cnm.JustDisconnectIt();
        pauseMenu.SetActive(true);
        // The ad is skipped when the match ended because the host left.
        if (!hostDisconnected) {
            adDisplayer.ShowAD30sNonSkippable();
            MatchDataTransfer.playedFirstGame = true;
        }
        
        StartCoroutine(InitiateReconnector());
    }


    /// <summary>
    /// Counts reconnectIn down once per second on the continue label. It then flags the next scene
    /// to start a match automatically, records the host role and leaves the scene.
    /// </summary>
    IEnumerator InitiateReconnector() {
        string statusOfReconnection = "Next Game - ";
        if (hostDisconnected) {
            statusOfReconnection = "Reconnecting - ";
        }
        continueText.text = statusOfReconnection + reconnectIn.ToString();
        while (reconnectIn > 0) {
            yield return new WaitForSeconds(1f);
            reconnectIn--;
            continueText.text = statusOfReconnection + reconnectIn.ToString();
            yield return null;
        }

        MatchDataTransfer.autoStartMatch = true;
        MatchDataTransfer.wasAhost = amIaHost;
        CustomNetworkManager cnm = FindObjectOfType<CustomNetworkManager>();
        cnm.JustDisconnectIt();
        cnm.DisconnectTheScene();
        yield return null;
    }


    /// <summary>
    /// Once gameEnded is set, later calls return at once. XP is saved before the abort check, so an
    /// aborted match still keeps its XP but shows no result and starts no countdown.
    /// </summary>
    public void EndTheGame(int pos, bool hostDis) {
        if (gameEnded)
            return;
        PlayerPrefs.SetInt("XP", currentXP);
        if (GameObject.FindWithTag("Music")) {
            musicSRC.volume = 1f;
        }

        if (aborted)
            return;
        
            lastBox.gameObject.SetActive(true);
        timeBlinker.gameObject.SetActive(false);
        // Only a finish other than first writes a placing into lastText; first place just plays
        // the victory sound.
        if (pos != 1) {
            lastText.text = "<color=#EE8600>You finished </color><color=#FFFFFF>#" + pos.ToString() + "</color>";
            PlayerUIClip(lost);
        } else {
            PlayerUIClip(victory);
        }

        gameEnded = true;
        hostDisconnectionText.enabled = hostDis;
        hostDisconnected = hostDis;
        // Next-match delay is 10 s for the host and 15 s for a client; 5 s when the host
        // disconnected overrides both.
        if (amIaHost) {
            reconnectIn = 10;
        } else {
            reconnectIn = 15;
        }
        
        if (hostDisconnected) {
            reconnectIn = 5;
        }
        
     

        ShowEnding();
    }


    /// <summary>
    /// Counts 15 seconds on the shared time display, calling DoTheReconnect(true) each second. If
    /// SetIsConnected(true) has not stopped it by then, it disconnects and leaves the scene.
    /// </summary>
    IEnumerator StartDisconnect() {
        int disconnectIn = 15;
        startDisconnectBlinker.gameObject.SetActive(true);
        CustomNetworkManager cnm = FindObjectOfType<CustomNetworkManager>();
        while (disconnectIn > 0) {
            yield return new WaitForSeconds(1f);
            disconnectIn--;
            timeText.text = disconnectIn.ToString();
            timeBlinker.Blink();
            startDisconnectBlinker.Blink();
            cnm.DoTheReconnect(true);
            yield return null;
        }

        cnm.JustDisconnectIt();
        cnm.DisconnectTheScene();
    }

    public void NewGun(string tempGun) {
        // Unknown names match no case and leave the current gun unchanged; the indices must follow
        // the order of gunBlinker.
        switch(tempGun) {
            case "Rocket":
                SwitchGunTo(0);
                break;
            case "Uzi":
                SwitchGunTo(1);
                break;
            case "Sniper":
                SwitchGunTo(2);
                break;
            case "Pistol":
                SwitchGunTo(3);
                break;
            case "Ak":
                SwitchGunTo(4);
                break;
        }
    }

    

    public void SwitchGunTo(int to) {
        // An index outside the array hides every icon but leaves currentGun pointing at the old
        // one.
        for(int i = 0; i < gunBlinker.Length; i++) {
            if (i == to) {
                currentGun = gunBlinker[i];
                gunBlinker[i].gameObject.SetActive(true);
            } else {
                gunBlinker[i].gameObject.SetActive(false);
            }
        }
    }

    public void GunShot() {
        // Shots fired before any gun icon is selected are ignored.
        if (!currentGun)
            return;
        
        currentGun.Blink();
    }

    /// <summary>
    /// When set before EndTheGame, XP is still saved but no result is shown and no reconnect
    /// countdown starts.
    /// </summary>
    public void Abort() {
        aborted = true;
    }



}
