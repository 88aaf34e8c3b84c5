/*
 * Runs one player's spawn handshake and leaderboard in a networked match. When the client starts,
 * the locally owned player object asks the server to spawn. The server asks that client for its
 * saved car type and skidmark/neon choices, stores them in synced fields, and tells the client to
 * start polling. The client then requests the car, and the server spawns it with that client's
 * authority and hands back its id so the client can wire it to the HUD, joystick and camera. After
 * spawning, two client coroutines run for good: one rebuilds and sorts the leaderboard every
 * frame, the other announces newly seen human players.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerObjectNetwork : NetworkBehaviour
{
    private MatchManager man;
    /// <summary>
    /// Network id of the car spawned for this player. It is set on the server in CmdPlayerCar and
    /// compared against car ids to highlight and rank this player's own row.
    /// </summary>
    [SyncVar] private uint myCar;
    private JoyStick myStick;
    private HudController myHud;
    private CameraController cam;
    private Transform[] spawnPoints;
    private int selectedSpawn;
    private GameObject[] carTypes;
    [SyncVar] private int currCarType;
    [SyncVar] private int sid;
    [SyncVar] private int nid;
    /// <summary>
    /// readyToSpawn and spawned are synced flags that the client polls in SpawnObjectUpdate to move
    /// through the two stages of spawning.
    /// </summary>
    [SyncVar] private bool readyToSpawn;
    [SyncVar] private bool spawned;
    /// <summary>
    /// Counts the passes of GetLeaderboardsContent that got past its early return.
    /// </summary>
    private int newPlayerCheck;
    private InfoController consoleDisplay;
    /// <summary>
    /// Kept parallel to man.playersInGame by index, and that index order is also the sort's final
    /// tie-break.
    /// </summary>
    public List<leaderboardContent> leaderboardContents;
    private List<leaderboardContent> tempBoard;
    private List<CarControllerMobile> newJoined = new List<CarControllerMobile>();
    private Coroutine leaderboardRoutine;
    public override void OnStartServer()
    {
        base.OnStartServer();
    }
    [TargetRpc]
    private void TargetGetLocalVariables(NetworkConnection target)
    {
        // Runs on the owning client, so these are that client's own PlayerPrefs and
        // MatchDataTransfer values; the car type defaults to 0.
        CmdUpdateVars(PlayerPrefs.GetInt("CarType", 0), MatchDataTransfer.skidmarkID, MatchDataTransfer.neonID, netId);
    }
    [Command]
    private void CmdUpdateVars(int playerCarType, int tsid, int tnid, uint passedID)
    {
        currCarType = playerCarType;
        sid = tsid;
        nid = tnid;
        readyToSpawn = true;
        TargetSpawnUpdateStarter(connectionToClient);
    }
    [TargetRpc]
    private void TargetSpawnUpdateStarter(NetworkConnection conn)
    {
        StartCoroutine(SpawnObjectUpdate());
    }
    private void GetStuff()
    {
        myHud = FindObjectOfType<HudController>();
        myStick = FindObjectOfType<JoyStick>();
        cam = FindObjectOfType<CameraController>();
        man = FindObjectOfType<MatchManager>();
        myHud.amIaHost = man.AmIaHost();
        myHud.SetIsConnected(NetworkClient.active);
        // Keeps any saved name; otherwise it builds "Player" plus a random number and saves it, so
        // the later read in TargetAssignPlayerControls gets the same name.
        string playerName = PlayerPrefs.GetString("PlayerName", "Player" + Mathf.Round(Random.Range(0, 999)).ToString());
        PlayerPrefs.SetString("PlayerName", playerName);
        spawnPoints = man.GetSpawnPoints();
        selectedSpawn = man.VacantSpawnSpot();
        carTypes = man.carTypes;
    }
    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
    }
    public override void OnStartClient()
    {
        base.OnStartClient();
        GetStuff();
        StartCoroutine(SpawnProcessUpdate()); 
    }
    IEnumerator SpawnProcessUpdate()
    {
        // OnStartClient runs for every player object on every client, so only the locally owned
        // one goes on to request a spawn.
        while (!isLocalPlayer)
        {
            yield return null;
        }
        CmdStartSpawnProcess(netId);
        yield return null;
    }
    [Command]
    private void CmdStartSpawnProcess(uint passedID)
    {
        TargetGetLocalVariables(connectionToClient);
    }
    [Client]
    IEnumerator SpawnObjectUpdate()
    {
        while (true)
        {
            // readyToSpawn arrives by SyncVar and may lag behind the TargetRpc that started this
            // coroutine, so it is checked every half second.
            if (readyToSpawn)
            {
                CmdPlayerCar(currCarType, sid, nid, netId);
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        while (true)
        {
            if (spawned)
            {
                // Only the host's own player object asks for bots, so they are requested once per
                // match rather than once per client.
                if (isServer && isLocalPlayer)
                    man.CmdSpawnBotCars(MatchDataTransfer.noOfBots, GetComponent<NetworkIdentity>());

                StartCoroutine(NewPlayerJoinerInfo());
                leaderboardRoutine = StartCoroutine(LeaderboardUpdate());
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
    [System.Serializable]public struct leaderboardContent 
    {
        public LeaderboardTab tab;
        public CarControllerMobile car;
        public int k;
        public int d;
    }
    public void GetLeaderboardsContent()
    {
        if (!consoleDisplay)
        {
            consoleDisplay = FindObjectOfType<InfoController>();
        }
        if (leaderboardContents == null)
        {
            leaderboardContents = new List<leaderboardContent>();
        }
        // Skips all work once every player has a row and every row has found its car; the
        // displayed kills and deaths come straight from playersInGame in VisualLeaderboardUpdate
        // anyway.
        if(leaderboardContents.Count == man.playersInGame.Count && leaderboardContents.TrueForAll(x => x.car))
        {
            return;
        }
        for (int i = 0; i < man.playersInGame.Count; i++)
        {
            bool isNEW = false;
            leaderboardContent temp = new leaderboardContent();
            if(i < leaderboardContents.Count)
            {
                temp = leaderboardContents[i];
            }
            else
            {
                isNEW = true;
                leaderboardContents.Add(temp);
            }

            if (temp.tab == null)
            {
                GameObject temptab = Instantiate(man.leaderBoardTab);
                temp.tab = temptab.GetComponent<LeaderboardTab>();
                temp.tab.transform.SetParent(man.leaderboad.transform);
                temp.tab.transform.localScale = Vector3.one;
            }
            GameObject tempOBJ = ClientScene.FindLocalObject(man.playersInGame[i].carID);

            if (tempOBJ)
            {
                isNEW |= !temp.car;//a car that reaches this client after its entry is new too
                temp.car = tempOBJ.GetComponent<CarControllerMobile>();
                // newPlayerCheck is zero on the first pass, so players already present when this
                // client arrives are not announced as new.
                if (isNEW && newPlayerCheck > 0)
                {
                    newJoined.Add(temp.car);
                }
            }
            temp.k = man.playersInGame[i].kills;
            temp.d = man.playersInGame[i].deaths;
            leaderboardContents[i] = temp;
        }
        newPlayerCheck++;
    }
    [Client]
    IEnumerator LeaderboardUpdate()
    {
        while (true)
        {
            VisualLeaderboardUpdate();
            yield return null;
        }
    }
    public void VisualLeaderboardUpdate()
    {
        GetLeaderboardsContent();
        if (tempBoard == null)
        {
            tempBoard = new List<leaderboardContent>();
        }
        tempBoard.Clear();
        for (int i = 0; i < leaderboardContents.Count; i++)
        {
            // Works on a copy with fresh kills and deaths so sorting never reorders
            // leaderboardContents, whose index order breaks ties.
            leaderboardContent temp = new leaderboardContent();
            temp.k = man.playersInGame[i].kills;
            temp.d = man.playersInGame[i].deaths;
            temp.car = leaderboardContents[i].car;
            temp.tab = leaderboardContents[i].tab;
            tempBoard.Add(temp);
        }
        // Counts only rows that have a car, so rows still waiting for their car take no rank
        // number.
        int temppos = 0;
        tempBoard.Sort(PositionCompare);
        for (int i = 0; i < tempBoard.Count; i++)
        {

            if (tempBoard[i].tab)
            {

                tempBoard[i].tab.transform.SetSiblingIndex(i);
                tempBoard[i].tab.UpdateInfo((temppos + 1).ToString(), null, tempBoard[i].k.ToString(), tempBoard[i].d.ToString());
                if (tempBoard[i].car)
                {
                    tempBoard[i].tab.gameObject.SetActive(true);
                    tempBoard[i].tab.UpdateInfo(null, tempBoard[i].car.GetCarName(), null, null);
                    
                    if (tempBoard[i].car.netId == myCar)
                    {
                        tempBoard[i].tab.isPlayer();
                    }
                    temppos++;
                }
                else
                {
                    // Once the match is finished, rows whose car is gone stay visible instead of
                    // being hidden.
                    if (!man.GetIsFinished())
                    {
                        tempBoard[i].tab.gameObject.SetActive(false);
                    }
                }
            }          
        }
    }
    /// <summary>
    /// More kills rank first, then fewer deaths. For example, A(3 kills, 1 death), B(3, 0) and C(5,
    /// 4) sort as C, B, A.
    /// </summary>
    int PositionCompare(leaderboardContent agent1, leaderboardContent agent2)
    {
        if (agent1.k == agent2.k && agent1.d == agent2.d)
        {
            // List.Sort is not stable, so exact ties are ordered by each row's index in
            // leaderboardContents, found by its tab reference.
            return leaderboardContents.FindIndex(x => x.tab == agent1.tab).CompareTo(leaderboardContents.FindIndex(x => x.tab == agent2.tab));

        }
        else if (agent1.k == agent2.k)
        {
            return agent1.d.CompareTo(agent2.d);
        }
        else
        {
            return agent2.k.CompareTo(agent1.k);
        }
    }
    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
    }
    [Command]
    private void CmdPlayerCar(int playerCarType, int tsid, int tnid, uint passedID)//server runs
    {
        Debug.Log("SpawnPlayer");
        // An out-of-range car type, or no car list on the server, spawns nothing, and spawned then
        // stays false.
        if (carTypes == null || playerCarType < 0 || playerCarType >= carTypes.Length)
        {
            return;
        }
        // Runs on the server, so it uses the spawn points and vacant slot that the server's own
        // GetStuff found.
        GameObject playerCar = Instantiate(carTypes[playerCarType], spawnPoints[selectedSpawn].position, Quaternion.identity);
        playerCar.GetComponent<CarControllerMobile>().UpdateAttachments(tsid, tnid);
        NetworkServer.SpawnWithClientAuthority(playerCar, connectionToClient);
        // myCar is a SyncVar, so the owning client later learns which car is its own for
        // highlighting and ranking.
        myCar = playerCar.GetComponent<NetworkIdentity>().netId;
        CarControllerMobile car = playerCar.GetComponent<CarControllerMobile>();        
        car.isABotCar(false);
        car.SetManager(man);
        man.CmdJoinLeaderboard(myCar);
        // Set only after the car exists on the network, which releases the client's second polling
        // loop.
        spawned = true;
        TargetAssignPlayerControls(connectionToClient, myCar);
    }
    [TargetRpc]
    private void TargetAssignPlayerControls(NetworkConnection conn, uint passedCarID)
    {
        CarControllerMobile car = ClientScene.FindLocalObject(passedCarID).GetComponent<CarControllerMobile>();
        car.SetRadars(man.radarView, man.radarTarget);
        car.HeaderState(false);
        string playerName = PlayerPrefs.GetString("PlayerName", "Player" + Mathf.Round(Random.Range(0, 999)).ToString());
        PlayerPrefs.SetString("PlayerName", playerName);
        car.playerObj = this;
        car.CmdSetCarName(playerName);
        car.CmdNameChanged();
        if (man.AmIaHost())
        {
            man.hostName = playerName;
        }
        car.myTouchControls = myStick;
        myHud.hudOf = car;
        car.hud = myHud;//sends a reference up to the car controller
        cam.target = car.transform;
        // Turns the car level toward the world's vertical axis at its own height. A car at (10, 1,
        // 0) ends up facing along -x.
        car.transform.rotation = Quaternion.LookRotation(new Vector3(0, car.transform.position.y, 0) - car.transform.position);
        Rigidbody body = car.GetComponent<Rigidbody>();
        // Clears any motion so the car starts still after being rotated.
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
    }
    [Client]
    public void GameConcluded(bool hostDisconnected)
    {
        if (leaderboardRoutine != null)
        {
            StopCoroutine(leaderboardRoutine);
        }
        VisualLeaderboardUpdate();
        // Counts ranked rows up to and including this player's car. If the car is third among rows
        // with cars, myPosition is 3; if it is not found, it stays 0 and no end screen is shown.
        int myPosition = 0;
        for (int i = 0; i < tempBoard.Count; i++)
        {
            if (tempBoard[i].car)
            {
                if (tempBoard[i].car.netId == myCar)
                {
                    myPosition++;
                    break;
                }
                myPosition++;
            }
        }

        if(myPosition != 0)
        {
            FindObjectOfType<HudController>().EndTheGame(myPosition, hostDisconnected);
        }
        

    }
    IEnumerator NewPlayerJoinerInfo()
    {
        while (true)
        {
            for (int i = 0; i < newJoined.Count; i++)
            {
                // Waits 0.15 seconds before checking each queued car, which spaces out the
                // announcements.
                yield return new WaitForSeconds(0.15f);
                if (newJoined[i])
                {
                    string scannedName = newJoined[i].GetCarName();
                    // Cars still carrying the "Bot - Car" name are skipped and retried on later
                    // passes, so a human car is announced once its real name has arrived.
                    if(scannedName != "Bot - Car")
                    {
                        consoleDisplay.NewPlayerConnected(newJoined[i].GetCarName());
                        newJoined.RemoveAt(i);
                        // RemoveAt shifts the remaining indices, so the scan stops here and starts
                        // over from the front on the next pass.
                        break;
                    }
                }
            }
            yield return null;
        }
    }
}
