/*
 * Plays full local matches and checks the player's car setup, leaderboard order and removal, the
 * match clock and automatic rematch, and the join and death feed. It also covers driving, weapons,
 * the camera and bot steering. The helpers work on MatchManager.playersInGame: CarOf resolves an
 * entry's carID to its spawned car, and Score overwrites kills and deaths and names bot cars. Rows
 * reads the visible leaderboard as "position name kills deaths" strings. Entry 0 is the player, so
 * Play(n) yields n + 1 entries.
 */
using System.Linq;
using Mirror;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MatchTests : GameTest
{
    /// <summary>
    /// carID is looked up among the client's spawned objects, so the entry's car must already be
    /// spawned.
    /// </summary>
    static CarControllerMobile CarOf(MatchManager man, int entry) =>
        ClientScene.FindLocalObject(man.playersInGame[entry].carID).GetComponent<CarControllerMobile>();

    /// <summary>
    /// The entry is read, changed and stored back at the same index; entries above 0 are named
    /// "Bot" plus their index so that their rows can be recognised.
    /// </summary>
    static void Score(MatchManager man, int entry, int kills, int deaths)
    {
        MatchManager.playerInGame p = man.playersInGame[entry];
        p.kills = kills;
        p.deaths = deaths;
        man.playersInGame[entry] = p;
        if (entry > 0)
            CarOf(man, entry).CmdSetCarName("Bot" + entry);
    }

    /// <summary>
    /// Only active tabs are counted, taken in child order, which is the displayed order.
    /// </summary>
    static string[] Rows(MatchManager man) => Enumerable.Range(0, man.leaderboad.transform.childCount)
        .Select(i => man.leaderboad.transform.GetChild(i).GetComponent<LeaderboardTab>())
        .Where(t => t.gameObject.activeSelf)
        .Select(t => string.Join(" ", t.pos.text, t.name.text, t.kills.text, t.deaths.text)).ToArray();

    [Fact]
    public void ThePlayersCarSpawnsWithItsChoicesAndBotsJoinTheLeaderboard()
    {
        PlayerPrefs.SetInt("XP", 400);
        PlayerPrefs.SetInt("CarType", 1);
        PlayerPrefs.SetInt("Neon", 1);
        PlayerPrefs.SetString("PlayerName", "Alice");
        MatchManager man = Play(7);
        CarControllerMobile car = PlayerCar();
        Assert.Equal("Racer(Clone)", car.name);
        Assert.Equal("Alice", car.GetCarName());
        Assert.Equal("Alice", man.hostName);
        // The car must stand within 0.01 of one of the spawn points.
        Assert.Contains(man.GetSpawnPoints(), s => (s.position - car.transform.position).magnitude < 0.01f);
        Assert.True(car.neonProjector.gameObject.activeSelf);
        Assert.Equal("Red neon", car.neonProjector.material.name);
        Assert.Contains(Enumerable.Range(0, car.transform.childCount), i => car.transform.GetChild(i).name == "Skidmark(Clone)");
        Assert.False(car.nameHeader.gameObject.activeSelf);
        Assert.Same(Find<JoyStick>(), car.myTouchControls);
        Assert.Same(car.transform, Find<CameraController>().target);
        // Seven bots plus the player give eight entries and eight visible rows.
        Assert.Equal(7, Bots().Length);
        Assert.Equal(8, man.playersInGame.Count);
        Assert.Equal(8, Rows(man).Length);
    }

    [Fact]
    public void RowsGoByKillsThenFewerDeathsThenJoinOrderWithTheOwnRowHighlighted()
    {
        PlayerPrefs.SetString("PlayerName", "Alice");
        MatchManager man = Play(6);
        // Scores are Alice 1/0, Bot1 3/2, Bot2 3/1, Bot3 1/0 and the rest 0/0. Bot2 beats Bot1 on
        // fewer deaths, and Alice beats Bot3, also 1/0, on join order.
        Score(man, 0, 1, 0);
        Score(man, 1, 3, 2);
        Score(man, 2, 3, 1);
        Score(man, 3, 1, 0);
        for (int i = 4; i < 7; i++)
            Score(man, i, 0, 0);
        Wait(0.1f);
        Assert.Equal(new[] { "1 Bot2 3 1", "2 Bot1 3 2", "3 Alice 1 0", "4 Bot3 1 0", "5 Bot4 0 0", "6 Bot5 0 0", "7 Bot6 0 0" }, Rows(man));
        // The third row is the player's, and it is highlighted green.
        Assert.Equal(Color.green, man.leaderboad.transform.GetChild(2).GetComponent<LeaderboardTab>().bg.color);
        // Only entries 0 and 2 get one kill, so Alice leads Bot2 by join order and Bot1 falls to
        // third with 0.
        for (int i = 0; i < 7; i++)
            Score(man, i, i % 2 == 0 && i < 3 ? 1 : 0, 0);
        Wait(0.1f);
        Assert.Equal(new[] { "1 Alice 1 0", "2 Bot2 1 0", "3 Bot1 0 0" }, Rows(man).Take(3));
    }

    [Fact]
    public void ACarThatLeftLosesItsRowAndPositionsCountPresentCars()
    {
        PlayerPrefs.SetString("PlayerName", "Alice");
        MatchManager man = Play(6);
        Score(man, 1, 2, 0);
        Score(man, 2, 1, 0);
        // Destroying Bot1, the leader with 2 kills, removes its row, so Bot2 becomes position 1
        // and seven rows drop to six.
        Object.Destroy(CarOf(man, 1).gameObject);
        Wait(0.1f);
        Assert.Equal(new[] { "1 Bot2 1 0", "2 Alice 0 0" }, Rows(man).Take(2));
        Assert.Equal(6, Rows(man).Length);
    }

    [Fact]
    public void TheClockRunsOutResultsShowAndTheNextMatchStartsByItself()
    {
        MatchManager man = Play(6);
        // Bot1's 4 kills outscore the player's single kill, so the player finishes second and 50
        // XP is saved.
        Score(man, 1, 4, 0);
        Find<HudController>().PowerNotifierKill("Bot1");
        // After 3 + 58 seconds the match is still running, and three more seconds end it.
        Wait(58);
        Assert.False(man.GetIsFinished());
        Wait(3);
        Assert.True(man.GetIsFinished());
        Assert.Equal("<color=#EE8600>You finished </color><color=#FFFFFF>#2</color>", Shown("Finish"));
        Assert.Equal(50, PlayerPrefs.GetInt("XP"));
        // A rewarded video follows the results, then a ten-second countdown returns to the menu,
        // which starts a new seven-entry match about 2.5 seconds later.
        Wait(1.5f);
        Assert.Contains("Ads: rewarded video shown", Log);
        Assert.Equal("Next Game - 10", Shown("NextGame"));
        Wait(10.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal("Looking for a game...", Shown("Status"));
        Wait(2.5f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.False(Find<MatchManager>().GetIsFinished());
        Assert.Equal(7, Find<MatchManager>().playersInGame.Count);
    }

    [Fact]
    public void TheFeedAnnouncesNamedJoinersAndDeaths()
    {
        MatchManager man = Play(6);
        GameObject newcomer = Object.Instantiate(man.carTypes[0]);
        NetworkServer.Spawn(newcomer);
        // The newcomer joins unnamed, so no notice appears until its name is set.
        man.CmdJoinLeaderboard(newcomer.GetComponent<NetworkIdentity>().netId);
        Wait(0.5f);
        Assert.Null(Shown("InfoText"));
        newcomer.GetComponent<CarControllerMobile>().CmdSetCarName("Newbie");
        Wait(0.5f);
        Assert.Equal("<color=#FFCC00>Newbie</color> has joined the game", Shown("InfoText"));
        InfoController feed = Find<InfoController>();
        feed.AddNewDeath("Bob", "Alice");
        Text last = feed.contentHolder.GetChild(1).GetComponent<XPComboDisplay>().label;
        // The second argument is written first in cyan and the first one last in brown, with one
        // of three verbs between them.
        Assert.Matches("^<color=#00ffffff>Alice</color> (wrecked|smashed|crushed) <color=#a52a2aff>Bob</color>$", last.text);
        // Feed entries are removed after 5.1 seconds.
        Wait(5.1f);
        Assert.Equal(0, feed.contentHolder.childCount);

        // a joiner whose row comes before its car reaches this client
        uint lateId = newcomer.GetComponent<NetworkIdentity>().netId + 1;
        // The row is added for the next netId before any object has that id; once the car spawns
        // with it and gets a name, the row and the join notice appear.
        man.CmdJoinLeaderboard(lateId);
        Wait(0.5f);
        GameObject late = Object.Instantiate(man.carTypes[0]);
        NetworkServer.Spawn(late);
        Assert.Equal(lateId, late.GetComponent<NetworkIdentity>().netId);
        late.GetComponent<CarControllerMobile>().CmdSetCarName("Latecomer");
        Wait(0.5f);
        Assert.Contains(Rows(man), r => r.Contains("Latecomer"));
        Assert.Equal("<color=#FFCC00>Latecomer</color> has joined the game", Shown("InfoText"));
    }

    [Fact]
    public void TheSteerWheelDrivesTheCar()
    {
        Play(6);
        CarControllerMobile car = PlayerCar();
        Vector3 start = car.transform.position, facing = car.transform.forward;
        float heading = car.transform.eulerAngles.y;
        // Touching the wheel and dragging by (40, -10) moves the car about 20 units forward,
        // within 3, in one second while turning more than 5 degrees; releasing stops it within 0.1
        // seconds.
        Do("touch SteerWheel 300 400");
        Do("drag SteerWheel 340 390");
        Wait(1);
        Assert.True((car.transform.position - start - facing * 20).magnitude < 3);
        Assert.True(Mathf.DeltaAngle(heading, car.transform.eulerAngles.y) > 5);
        Do("release SteerWheel 340 390");
        Wait(0.1f);
        Assert.Equal(Vector3.zero, car.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ActivatingAWeaponArmsTheCarAndShowsItsIconOnlyWithAuthority()
    {
        Play(6);
        WeaponManager weapons = PlayerCar().GetComponent<WeaponManager>();
        // Only the latest weapon stays active; the lowercase "rocket" leaves the Rocket armed, and
        // only the player's car shows an icon.
        weapons.ActivateWeapon("Uzi");
        weapons.ActivateWeapon("Rocket");
        weapons.ActivateWeapon("rocket");
        Assert.True(weapons.rocket.gameObject.activeSelf);
        Assert.False(weapons.uzi.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("RocketIcon"));
        Assert.Null(GameObject.Find("UziIcon"));
        WeaponManager botWeapons = Bots()[0].GetComponent<WeaponManager>();
        // On a bot's car the same call leaves the weapon inactive.
        botWeapons.ActivateWeapon("Ak");
        Assert.False(botWeapons.ak.gameObject.activeSelf);
        Assert.Same(weapons.sniper, weapons.GetWeapon("Sniper"));
        Assert.Same(weapons.pistol, weapons.GetWeapon("Pistol"));
        Assert.Null(weapons.GetWeapon("Laser"));
    }

    [Fact]
    public void TheCameraFollowsBehindTheCarAndModesCycleThroughTheFixedOffset()
    {
        Play(6);
        CameraController cam = Find<CameraController>();
        Transform car = PlayerCar().transform;
        Wait(3);
        // After three seconds the camera stands 12 units behind the car on the horizontal plane,
        // within 1.
        Vector3 behind = car.position - car.forward * 12 - cam.transform.position;
        Assert.True(new Vector2(behind.x, behind.z).magnitude < 1);
        Assert.Equal(75, cam.childCam.GetComponent<Camera>().fieldOfView);
        // Changing mode saves CameraMode 0; ten seconds later the camera sits at the car's
        // position plus offset, and the next change sets currentPoint to 1.
        cam.ChangeMode();
        Assert.Equal(0, PlayerPrefs.GetInt("CameraMode", -1));
        Wait(10);
        Assert.True((cam.transform.position - (car.position + cam.offset)).magnitude < 1);
        cam.ChangeMode();
        Assert.Equal(1, cam.currentPoint);
    }

    [Fact]
    public void TheCameraShakesNearExplosionsAndFadesTheBorderAndObstacles()
    {
        Play(6);
        CameraController cam = Find<CameraController>();
        Transform car = PlayerCar().transform;
        // A shake from the camera's own position offsets the child camera briefly, and it is back
        // at zero 0.6 seconds after the call.
        cam.ShakeItFrom(cam.transform.position);
        Wait(0.1f);
        Assert.NotEqual(Vector3.zero, cam.childCam.localPosition);
        Wait(0.5f);
        Assert.Equal(Vector3.zero, cam.childCam.localPosition);
        Assert.False(cam.borderModel.enabled);
        // At x = 85 the border becomes visible at alpha 0.5 within one second.
        car.position = new Vector3(85, 0.5f, 0);
        Wait(1);
        Assert.True(cam.borderModel.enabled);
        Assert.Equal(0.5f, cam.borderModel.material.color.a, 2);
        // A layer 9 renderer halfway between the car and the camera gets the faded material, and
        // gets the normal one back once it is moved 50 units up.
        GameObject rock = new GameObject("Rock", typeof(Collider), typeof(MeshRenderer)) { layer = 9 };
        rock.transform.position = (car.position + cam.transform.position) / 2;
        Wait(0.1f);
        Assert.Same(cam.thingsFaded, rock.GetComponent<MeshRenderer>().material);
        rock.transform.position += Vector3.up * 50;
        Wait(0.1f);
        Assert.Same(cam.thingsNormal, rock.GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void BotsTurnTowardTheirTargetAndPickANewOneOnArrival()
    {
        MatchManager man = Play(6);
        CarControllerMobile bot = Bots()[0];
        AgentController agent = bot.GetComponent<AgentController>();
        Transform target = Private<Transform>(agent, "target");
        Assert.Contains(target, man.GetTargets());
        // The bot is placed 200 units from its target, facing away; within three seconds it faces
        // the target, within 0.3, and moves at 15.
        bot.transform.position = target.position + new Vector3(0, 0, -200);
        bot.transform.rotation = Quaternion.Euler(0, 180, 0);
        Wait(3);
        Assert.True((bot.transform.forward - (target.position - bot.transform.position).normalized).magnitude < 0.3f);
        Assert.Equal(15, bot.GetComponent<Rigidbody>().velocity.magnitude, 2);
        // Putting the bot on its target makes it choose a different target within 0.3 seconds.
        bot.transform.position = target.position;
        Wait(0.3f);
        Assert.NotSame(target, Private<Transform>(agent, "target"));
    }
}
