/*
 * Runs the match on the server. A clock counts down from length, and at zero the match is marked
 * finished and every player is told it ended. It also hands out spawn points in turn, spawns bot
 * cars from the car prefabs, and keeps the leaderboard list of car net IDs with kills and deaths.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class MatchManager : NetworkBehaviour
{
    public GameObject[] carTypes;
    public GameObject leaderBoardTab;
    public GameObject leaderboad;
    public Transform radarView, radarTarget;
    public Transform[] spawnPoints;
    public Transform[] targets;
    [SyncVar] public string hostName;

    [System.Serializable]
    public struct playerInGame
    {
        public uint carID;
        public int kills;
        public int deaths;
    }
    public List<playerInGame> playersInGame = new List<playerInGame>();

    //MATCH CLOCK
    public float length = 180f;
    [SyncVar] private float remainingSeconds;
    [SyncVar] private bool isFinished;
    private int takenSpots;

    public override void OnStartServer()
    {
        base.OnStartServer();
        // The clock is filled on the server only; clients receive it through the SyncVar.
        remainingSeconds = length;
    }

    void Update()
    {
        if (!isServer || isFinished)
            return;
        // Clamping at zero keeps the reported time from going negative.
        remainingSeconds = Mathf.Max(0, remainingSeconds - Time.deltaTime);
        if (remainingSeconds > 0)
            return;
        // Setting the flag first means the early return keeps this block from running a second
        // time.
        isFinished = true;
        foreach (PlayerObjectNetwork player in FindObjectsOfType<PlayerObjectNetwork>())
            player.GameConcluded(false);
    }

    public bool AmIaHost()
    {
        return isServer;
    }

    public Transform[] GetSpawnPoints()
    {
        return spawnPoints;
    }

    public Transform[] GetTargets()
    {
        return targets;
    }

    public int VacantSpawnSpot()
    {
        // Cycles through the points: with 17 spawn points, calls 0 to 16 return 0 to 16 and call
        // 17 returns 0 again. With no points the modulo throws.
        return takenSpots++ % spawnPoints.Length;
    }

    public float GetRemainingSeconds()
    {
        return remainingSeconds;
    }

    public float GetTimeProgress()
    {
        // Fraction of the match elapsed: with a length of 60 and 15 seconds left, it gives 0.75.
        return 1f - remainingSeconds / length;
    }

    public bool GetIsFinished()
    {
        return isFinished;
    }

    [Command]
    public void CmdJoinLeaderboard(uint carId)
    {
        playersInGame.Add(new playerInGame { carID = carId });
    }

    //BOTS FOR THE HOST'S MATCH, EACH DRIVEN TOWARD THE AI TARGETS
    [Command]
    public void CmdSpawnBotCars(int count, NetworkIdentity identity)
    {
        for (int i = 0; i < count; i++)
        {
            // Each bot is a random car prefab placed at the next spawn point in turn.
            GameObject bot = Instantiate(carTypes[Random.Range(0, carTypes.Length)], spawnPoints[VacantSpawnSpot()].position, Quaternion.identity);
            bot.AddComponent<AgentController>();
            bot.AddComponent<AITragetSetter>();
            CarControllerMobile car = bot.GetComponent<CarControllerMobile>();
            car.isABotCar(true);
            car.SetManager(this);
            NetworkServer.Spawn(bot);
            // The bot's netId is read after NetworkServer.Spawn has assigned one.
            CmdJoinLeaderboard(bot.GetComponent<NetworkIdentity>().netId);
        }
    }
}
