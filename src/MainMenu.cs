/*
 * Runs the main menu scene. Start creates the shared objects (network manager, music, analytics,
 * ads, Facebook enabler) only when none already exist, with Firebase guarded by a static flag
 * instead. It then loads saved settings from PlayerPrefs into the UI. The player orbits the camera
 * around a showcased car, cycles through cars whose availability depends on a level derived from
 * XP, and sets bot count, volume, name, control scheme and neon or skidmark attachments, each
 * saved under its own PlayerPrefs key. Starting a match copies the selections into the static
 * MatchDataTransfer and hands off to CustomNetworkManager.QuickJoin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using Firebase;

public class MainMenu : MonoBehaviour
{
	//CAMERA MOVEMENTS
	public Transform target;
	public Transform camBed;

	public float distance = 5.0f;

	public float xSpeed = 120.0f, ySpeed = 120.0f;

	public float autoRotationSpeed = 1;
	public float autoRotationDelay = 1;
	/// <summary>
	/// autoRotationCounter counts seconds since the player last held the view, and autoRotationDir
	/// (+1 or -1) keeps the direction of the last drag so idle spinning continues that way.
	/// </summary>
	float autoRotationCounter = 1, autoRotationDir = 1;
	public float yMinLimit = -20, yMaxLimit = 80;

	/// <summary>
	/// Orbit yaw (x) and pitch (y) in degrees, seeded from camBed in Start and changed every frame
	/// in LateUpdate.
	/// </summary>
	private float x = 0.0f, y = 0.0f;

	/// <summary>
	/// Set through VeiwPortTrigger while the player presses the viewport.
	/// </summary>
	bool holding;

	//CAR SELECTION
	[System.Serializable]
	public struct CarType
    {
		public Transform car;
		public string carName;

		/// <summary>
		/// Distance along the car's up axis at which ShowCurrentCar places the neon projector.
		/// </summary>
		public float projectorplacementOffset;

		/// <summary>
		/// Compared against currentLevel, which is 1-based, so 1 means available from the start.
		/// </summary>
		public int unlocksAt;
    }
	public CarType[] carTypes;

    int currentCar;
	public Transform carSpawn;
    public Text carNameText;

	public Text levelText;
	public Image levelProgress;

	//CUSTOM NUMBER OF BOTS
	public Text customMatchBotNumberText;
	/// <summary>
	/// Bot count for custom matches, held between minBots and maxBots by IncrementBots.
	/// </summary>
	int noOfBots;
    public int minBots=6;
    public int maxBots =16;

	//VOLUME CONTROL
	public Slider volumeSlider;
	float currentVolume;

	//UI SOUND
	public AudioSource UIPlayer;



	//NAME FIELD
	public InputField nameField;
	public Text nameDisplay;

	//NETWORKING
	public GameObject networkManagerPrefab;
	CustomNetworkManager cnm;
	public GameObject gameLoadingPanel;
	public RectTransform loadingIcon;
	public Button cancelBTN;
	public Text newGameStatus;

	//CONTROLS
	public Text controlStatusText;

	//UNLOCK SYSTEM
	int currentLevel;
	public Text unlockStatus;
	public Text selectedText;
	public Image lockIcon;
	public GameObject neonProjector;

	//ATTACHMENTS
	public enum UpgradeTypes {neon,skidmark };

	[System.Serializable]
	public struct UpgradeData
    {
		public GameObject upgrade;
		public Material neonUpgrade;
		public Sprite icon;
		public UpgradeTypes upgradetype;
		[HideInInspector]
		public UpgradeSelector panel;
		public int unlocksAt;
    }
	//SAVE DATA
	int skidmarkID, neonID;

	//DISPLAY SELECTED
	public Image skidmarkDisplay, neonDisplay;

	//SOUND
	public AudioSource carPlayer;

	/// <summary>
	/// An upgrade's array index is its ID in PlayerPrefs and MatchDataTransfer.attachments, and
	/// Start and DisableAttachment treat neon ID 0 as no neon.
	/// </summary>
	public UpgradeData[] upgrades;

	public RectTransform upgradeHolder;
	public GameObject upgradeSelectionPanel;
	public RectTransform shinePivot;
	public float shineSpeed = 50;
	/// <summary>
	/// Replaced with Screen.width on every frame of Shine, so the starting value has no effect.
	/// </summary>
	float shineWidth = 50;

	//MUSIC SOURCE
	public GameObject musicPrefab;
	AudioSource musicSRC;

	public GameObject facebookEnablerPrefab;

	//Google analytics
	public GameObject UnityAdsPrefab,GAPrefab;

	ADDisplay aDDisplayer;

	//PRIVACY
	public Toggle adToggle;

	public string privacyURL;
	public GameObject privacyObject;

	//EXIT GAME
	public void Exit()
    {
		Application.Quit();
    }

	public void PlayUISound(AudioClip it)
    {
		UIPlayer.PlayOneShot(it);
    }

	void PlayCarSound()
    {
		carPlayer.Stop();

		carPlayer.Play();
    }

	void InitializeGA()
    {
		GameAnalyticsSDK.GameAnalytics.Initialize();
	}

	void Start()
	{
		// timeScale is global and survives scene loads, so it is reset here so that menu timing
		// and the Invoke call below run at normal speed.
		Time.timeScale = 1;

		//INITIALIZE FIRE BASE SERVICES
		if (!MatchDataTransfer.fireBaseInitialized)
        {
			// The flag is set before the asynchronous check finishes, so returning to the menu
			// never starts a second check, even if the first one fails.
			MatchDataTransfer.fireBaseInitialized = true;

			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
				var dependencyStatus = task.Result;
				if (dependencyStatus == DependencyStatus.Available)
				{
					// Create and hold a reference to your FirebaseApp,
					// where app is a Firebase.FirebaseApp property of your application class.
					MatchDataTransfer.app = Firebase.FirebaseApp.DefaultInstance;
				}
				else
				{
					UnityEngine.Debug.LogError(System.String.Format(
					 "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
					// Firebase Unity SDK is not safe to use here.
				}
			});
		}
		
		//CREATE GOOGLE ANALYTICS OBJECT
		if (FindObjectOfType<GameAnalyticsSDK.GameAnalytics>() == null)
        {
			// Kept across scene loads so the FindObjectOfType check finds it on later visits;
			// initialization is deferred by half a second through Invoke.
			GameObject aso = Instantiate(GAPrefab);

			DontDestroyOnLoad(aso);

			Invoke("InitializeGA", 0.5f);
		}
		//IF FIST RUM, PROCEED FOR PRIVANCY POLICIES
		if (PlayerPrefs.GetInt("FirstRun", 0) == 0)
        {
			// The flag is saved at once, so the privacy panel appears only on the first launch
			// even if it is closed without agreeing.
			PlayerPrefs.SetInt("FirstRun", 1);

			privacyObject.SetActive(true); 
        }
		//UPDATE UI
		bool _adConsent = false;
		// Consent defaults to 1 when nothing is stored, so the toggle starts switched on.
		if (PlayerPrefs.GetInt("Consent", 1) == 1)
			_adConsent = true;
		adToggle.isOn = _adConsent;
		//END PRIVACY POLICY

		Screen.sleepTimeout = SleepTimeout.NeverSleep;



		//IF NETWORK MANAGER DOESNOT EXIST PUT IT IN
		if (!FindObjectOfType<CustomNetworkManager>())
        {
			// A missing network manager marks the first menu load of the process, so the frame
			// rate, attachment table and music are set up only once.
			Instantiate(networkManagerPrefab);

			Application.targetFrameRate = 60;

			//UPDATE ATTACHMENTS
			MatchDataTransfer.attachments = new MatchDataTransfer.attachementContents[upgrades.Length];
			// attachments runs parallel to upgrades by index; each entry fills only the field for
			// its own type and leaves the other empty.
			for (int x = 0; x < upgrades.Length; x++)
			{
				switch (upgrades[x].upgradetype)
				{
					case UpgradeTypes.skidmark:
						MatchDataTransfer.attachments[x].skidmarkObject = upgrades[x].upgrade;
						break;
					case UpgradeTypes.neon:
						MatchDataTransfer.attachments[x].neonMaterial = upgrades[x].neonUpgrade;
						break;
				}
			}

			// FindWithTag further down expects a "Music" object, which is created only in this
			// block; DontDestroyOnLoad keeps it for later visits.
			Instantiate(musicPrefab, Vector3.zero, Quaternion.identity);
        }
        //INSTANTIATE FACEBOOK ENABLE
        if (!FindObjectOfType<FacebookEnabler>())
        {
            Instantiate(facebookEnablerPrefab);
        }

		if (!FindObjectOfType<ADDisplay>())
        {
			Instantiate(UnityAdsPrefab);
        }
		// Looked up after the possible Instantiate, so aDDisplayer is assigned whether or not the
		// object already existed.
		aDDisplayer = FindObjectOfType<ADDisplay>();

		//FIND THE MUSIC
		musicSRC = GameObject.FindWithTag("Music").GetComponent<AudioSource>();

		musicSRC.volume = 1f;

		DontDestroyOnLoad(musicSRC.gameObject);

		//FIND CNM 
		cnm = FindObjectOfType<CustomNetworkManager>();
		//ASSIGN CAM POSITION
		Vector3 angles = camBed.eulerAngles;
		x = angles.y;
		// Pitch starts 15 degrees below camBed's own tilt.
		y = angles.x+15;

		//UPDATE LEVEL FIELD
        UpdateLevelProgress(PlayerPrefs.GetInt("XP",0));
		//SHOW CAR
		currentCar = PlayerPrefs.GetInt("CarType", 0);
		// UpdateLevelProgress has to run first, because the lock check inside this call reads
		// currentLevel.
		ShowCurrentCar(currentCar);

		//NO OF BOTS
		noOfBots = Random.Range( minBots, maxBots );

		// Integer Random.Range excludes its upper bound, so with the defaults the first count is
		// between 6 and 15.
		customMatchBotNumberText.text = noOfBots.ToString();

		//VOLUME
		currentVolume = PlayerPrefs.GetFloat("volume",1);

		volumeSlider.value = currentVolume;

		AudioListener.volume = currentVolume;

		//NAME DISPLAY
		string savedName = PlayerPrefs.GetString("PlayerName", "Player" + Mathf.Round(Random.Range(0, 999)).ToString());
		// The random fallback (Player0 to Player998) is not saved until NameChanged, so it changes
		// on each visit until the player edits it.
		UpdateNameDisplay(savedName);


		//SET CONTROL TYPE TO DEFAULT IF NOT SET
		ChangeControlType( PlayerPrefs.GetInt("ControlType", 3));

		//LOAD SAVED ATTACHMENTS
		skidmarkID = PlayerPrefs.GetInt("Skidmark", 0);
		neonID = PlayerPrefs.GetInt("Neon", 0);
		//update display
		if (neonID == 0)
		{
			// Neon ID 0 hides both the neon slot and the projector; any other ID shows its icon
			// and applies its material.
			neonDisplay.transform.parent.gameObject.SetActive(false);
			neonProjector.SetActive(false);
		}
        else
		{
			UpdateAttachmentDisplay(neonID);

			//PUT ON PROJECTOR
			neonProjector.GetComponent<Projector>().material = upgrades[neonID].neonUpgrade;
		}
		// UpdateAttachmentDisplay switches on the upgrade's own type, so it fills whichever slot
		// matches upgrades[skidmarkID].
		UpdateAttachmentDisplay(skidmarkID);

		//GENERATE LIST
		GenerateUpgrades();

		//ACTIVATE SHINE
		StartCoroutine(Shine());


		// An automatic restart first drops the old connection, reuses the last custom bot count,
		// and clears the flag so it fires only once.
		if (MatchDataTransfer.autoStartMatch)
		{
			cnm.JustDisconnectIt();

			if (MatchDataTransfer.isCustom)
				noOfBots = MatchDataTransfer.noOfBotsInLast;

			QuickPlay(MatchDataTransfer.isCustom);
			MatchDataTransfer.autoStartMatch = false;
		}
	}

    #region SHINE
    /// <summary>
    /// Slides shinePivot right at shineSpeed pixels per second and wraps it around: with a
    /// 1080-pixel screen it jumps back to -1280 once x reaches 1280. It loops for as long as the
    /// object lives.
    /// </summary>
    IEnumerator Shine()
    {
		float lastTime = Time.time, delta = 0;
        while (true)
        {
			delta = Time.time - lastTime;
			// This keeps lastTime equal to Time.time, so delta is the real time between frames.
			lastTime += delta;

			shineWidth = Screen.width;
			shinePivot.anchoredPosition += new Vector2(1, 0) * delta*shineSpeed;

            if (shinePivot.anchoredPosition.x >= shineWidth + 200)
            {
				shinePivot.anchoredPosition = new Vector2(-shineWidth -200, 0);
            }

			yield return null;
        }
    }
    #endregion

    #region UPGRADES
    /// <summary>
    /// Creates one selector panel per upgrade, passing the current level and the upgrade's index.
    /// It has to run after UpdateLevelProgress so the panels see the correct level.
    /// </summary>
    void GenerateUpgrades()
    {
        for (int i = 0; i < upgrades.Length; i++)
        {
			//instantiate
			GameObject tempG = Instantiate(upgradeSelectionPanel);

			//initialize panel
			upgrades[i].panel = tempG.GetComponent<UpgradeSelector>();
			upgrades[i].panel.Initialize(upgrades[i].icon, upgrades[i].unlocksAt, currentLevel, this, i);

			//parent
			tempG.transform.SetParent(upgradeHolder);
			//set scle
			tempG.transform.localScale = Vector3.one;
        }
    }
    #endregion
    #region CONTROLS
    /// <summary>
    /// Values other than 1, 2 and 3 change neither the saved setting nor the text.
    /// </summary>
    public void ChangeControlType(int ct)
    {
        switch (ct)
        {
			case 1:
				PlayerPrefs.SetInt("ControlType", ct);
				controlStatusText.text = "touch and drag anywhere on the screen to drive";
				break;
			case 2:
				PlayerPrefs.SetInt("ControlType", ct);
				controlStatusText.text = "touch on left to brake, right for gas and tilt to steer";
				break;
			case 3:
				PlayerPrefs.SetInt("ControlType", ct);
				controlStatusText.text = "Steer from top to go forward and from bottom to reverse";
				break;
		}
    }
    #endregion
    #region UNLOCK
    void UpdateLevelProgress(int currentXP)
    {
		// Reaching level n takes 100·n² XP. For 3000 XP, sqrt is about 54.77, times 0.1 gives 5,
		// and LEVEL 6 is shown.
		int _level = ((int)(Mathf.Sqrt(currentXP) * 0.1f));

		float _maxXP = 100 * (_level + 1) * (_level + 1), _minXp = 100 * (_level) * (_level);

		levelText.text = "LEVEL : " + (_level + 1).ToString();

		// With 3000 XP the bounds are 2500 and 3600, so progress = 500/1100 ≈ 0.45.
		float _progress = (currentXP - _minXp) / (_maxXP - _minXp);

		levelProgress.fillAmount = _progress;

		currentLevel = _level+1;
    }
	#endregion

	#region CAR SELECTION
	/// <summary>
	/// Activates only the chosen car at carSpawn, moves the neon projector under it, and then
	/// updates the lock UI.
	/// </summary>
	public void ShowCurrentCar(int passedCar)
    {
		currentCar = passedCar;

		//SET ACTIVE CAR STATUS
		for (int i = 0; i < carTypes.Length; i++)
			if (currentCar == i)
			{
				carTypes[i].car.position = carSpawn.position;
				carNameText.text = carTypes[i].carName;

				carTypes[i].car.gameObject.SetActive(true);

				//PLACE PROJECTOR AS CHILD
				neonProjector.transform.SetParent( carTypes[i].car );
				neonProjector.transform.localScale = Vector3.one;
				neonProjector.transform.localPosition = Vector3.zero + carTypes[i].car.up * carTypes[i].projectorplacementOffset;
				// A fixed local rotation for the projector, applied again on every car change.
				neonProjector.transform.localRotation = Quaternion.Euler(new Vector3(90 ,90,0 ));

			}
			else
				carTypes[i].car.gameObject.SetActive(false);

		//UPDATE LOCK/UNLOCK STATUS
		SetSelectedCarStatus();
    }

	/// <summary>
	/// Wraps in both directions: -1 from index 0 goes to the last car, and stepping past the last
	/// goes back to 0.
	/// </summary>
	public void ScrollCar(int dir)
    {
		currentCar += dir;
		if (currentCar < 0)
			currentCar = carTypes.Length - 1;

		if (currentCar >= carTypes.Length)
			currentCar = 0;

		PlayCarSound();

		ShowCurrentCar(currentCar);
    }

	void SetSelectedCarStatus()
    {
		// Only unlocked cars are saved as CarType, so browsing onto a locked car keeps the last
		// unlocked choice saved.
		if ( carTypes[currentCar].unlocksAt <= currentLevel)
        {
			lockIcon.enabled = false;
			unlockStatus.enabled = false;
			selectedText.enabled = true;
			PlayerPrefs.SetInt("CarType", currentCar);
		}
        else
        {
			lockIcon.enabled = true;
			unlockStatus.enabled = true;
			selectedText.enabled = false;
			unlockStatus.text = "Unlocks at level : " + carTypes[currentCar].unlocksAt.ToString();
        }
    }

	#endregion

	/// <summary>
	/// While held, mouse motion turns the camera (yaw speed scaled by distance) and the idle timer
	/// restarts. Otherwise the camera waits autoRotationDelay seconds and then spins slowly.
	/// </summary>
	void LateUpdate ()
	{
		if(target)
		{
			if (holding)
            {
				float tempX = x;
				x += Input.GetAxisRaw("Mouse X") * xSpeed * distance * 0.02f;
				y -= Input.GetAxisRaw("Mouse Y") * ySpeed * 0.02f;

				if (tempX < x )
					autoRotationDir = 1;
				else if (tempX > x )
					autoRotationDir = -1;

				autoRotationCounter = 0;
			}
			else
			{
				if (autoRotationCounter >= autoRotationDelay)
					x += Time.smoothDeltaTime * autoRotationSpeed * autoRotationDir; 
                else
					autoRotationCounter += Time.deltaTime;
            }
			
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			// Places camBed distance units behind the target along the orbit rotation, facing it.
			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			camBed.rotation = rotation;
			camBed.position = position;
		}
	}

	/// <summary>
	/// Wraps the angle by 360 only once and then clamps it; for example 370 becomes 10, which lies
	/// inside the default -20 to 80.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	public void VeiwPortTrigger(bool passed)
    {
		holding = passed;
    }

	#region PLAYING INTERSTITIAL
	/// <summary>
	/// Before the first game the match starts at once; afterwards ADDisplay receives this menu and
	/// the match type so it can show an interstitial.
	/// </summary>
	public void BeforePlayInterstital(bool isCustom)
    {
		if (!MatchDataTransfer.playedFirstGame)
        {
			QuickPlay(isCustom);
		}
        else
        {
			aDDisplayer.ShowInterstitial(this,isCustom);
        }
    }
	#endregion

	//JOINING MATCHES
	public void QuickPlay(bool isCustom)
    {
		// Saves the selected attachment IDs for the match.
		MatchDataTransfer.neonID = neonID;
		MatchDataTransfer.skidmarkID = skidmarkID;

		// Quick matches pick 6 to 9 bots, ignoring minBots and maxBots. Only custom matches update
		// noOfBotsInLast, which an automatic restart reuses.
		if (!isCustom)
			MatchDataTransfer.noOfBots = Random.Range( 6 , 10 );
        else
        {
			MatchDataTransfer.noOfBots = noOfBots;
			MatchDataTransfer.noOfBotsInLast = noOfBots;
        }

			gameLoadingPanel.SetActive(true);
		// Passes the loading icon, status text and cancel button so the network manager can drive
		// the loading panel.
		cnm.QuickJoin(loadingIcon, newGameStatus, isCustom,cancelBTN);
    }

	public void CancelGame()
    {
		cnm.CancelGame();

		gameLoadingPanel.SetActive(false);
    }

	//BOT NUMBER CHANGED
	public void IncrementBots(int incremental)
    {
		noOfBots += incremental;

		// Keeps the count inside the limits, so pressing past either end has no effect.
		noOfBots = Mathf.Clamp(noOfBots, minBots, maxBots);

		customMatchBotNumberText.text = noOfBots.ToString();
    }

	//VOLUME CHANGED
	public void VolumeChanged()
    {
		currentVolume = volumeSlider.value;
		PlayerPrefs.SetFloat("volume", currentVolume);
		// Applies the new volume right away and saves it for the next Start.
		AudioListener.volume = currentVolume;
    }

	//NAME
	public void UpdateNameDisplay(string toBeDisplayed)
    {
		nameDisplay.text = toBeDisplayed;
		nameField.text = toBeDisplayed;
    }

	public void NameChanged()
    {
		// An empty entry is neither saved nor displayed, so the previous name stays in effect.
		if (nameField.text == string.Empty)
			return;
		PlayerPrefs.SetString("PlayerName", nameField.text);
		UpdateNameDisplay( nameField.text);
    }

	//ATTACHMENT UPDATE
	public void UpdateAttachmentID( int id )
    {
        // Saves the ID under the key for its type and reads it back. For neon, the slot is shown
        // only when the ID is not 0, but the projector is switched on in every case.
        switch (upgrades[id].upgradetype)
        {
			case UpgradeTypes.skidmark:
				PlayerPrefs.SetInt("Skidmark", id);
				skidmarkID = PlayerPrefs.GetInt("Skidmark", 0);
				break;
			case UpgradeTypes.neon:
				PlayerPrefs.SetInt("Neon", id);
				neonID = PlayerPrefs.GetInt("Neon", 0);

				//MAKE IT VISIBLE
				if (neonID != 0)
					neonDisplay.transform.parent.gameObject.SetActive(true);

				//PUT ON PROJECTOR
				neonProjector.SetActive(true);
				neonProjector.GetComponent<Projector>().material = upgrades[id].neonUpgrade;
				break;
        }

		//UPDATE DISPLAY
		UpdateAttachmentDisplay(id);
	}

	void UpdateAttachmentDisplay(int id)
    {
		switch (upgrades[id].upgradetype)
		{
			case UpgradeTypes.skidmark:
				skidmarkDisplay.sprite = upgrades[id].icon;
				break;
			case UpgradeTypes.neon:
				neonDisplay.sprite = upgrades[id].icon;
				break;
		}
	}

	/// <summary>
	/// "Skidmark" does nothing; "Neon" saves ID 0, which Start reads as no neon, and hides the
	/// projector.
	/// </summary>
	public void DisableAttachment(string passedType)
    {
		switch (passedType)
		{
			case "Skidmark":
				break;
			case "Neon":
				neonID = 0;
				PlayerPrefs.SetInt("Neon", neonID);
				neonDisplay.transform.parent.gameObject.SetActive(false);

				//DISABLE PROJECTOR
				neonProjector.SetActive(false);
				break;
		}
	}

	#region PRIVANCY

	/// <summary>
	/// Saves the toggle as 1 or 0 and then tells the ad displayer to apply it.
	/// </summary>
	public void Agreement ()
    {
		//UPDATE VALUE
		int _consent  = 0 ;
		if (adToggle.isOn)
			_consent = 1 ;
		PlayerPrefs.SetInt("Consent", _consent);

		//UPDATE AD DISPLAYER
		aDDisplayer.SetGDPR();
	}

	public void PrivacyPolicy ()
    {
		Application.OpenURL(privacyURL);
    }
	#endregion
}
