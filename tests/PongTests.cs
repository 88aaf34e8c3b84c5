using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class PongTests : GameTest
{
    static GameObject Racket(Transform parent, float x)
    {
        GameObject racket = new GameObject("Racket", typeof(NetworkIdentity), typeof(Rigidbody2D), typeof(Collider2D), typeof(Player));
        racket.transform.SetParent(parent);
        racket.transform.position = new Vector3(x, 0);
        racket.transform.localScale = new Vector3(1, 4, 1);
        return racket;
    }

    [Fact]
    public void P1_BallStartsRightAndBouncesOffTheRacketThatOnlyItsPlayerMoves()
    {
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        NetworkManager manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        manager.playerPrefab = Racket(prefabs.transform, 10);
        manager.onlineScene = "Pong";
        Rigidbody2D ball = null;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            ball = new GameObject("Ball", typeof(NetworkIdentity), typeof(Rigidbody2D), typeof(Collider2D), typeof(Ball)).GetComponent<Rigidbody2D>();
            ball.transform.position = new Vector3(0, 1);
            Racket(null, -20);
        };
        manager.StartHost();
        Wait(0.1f);
        Assert.Equal(30, ball.velocity.x);
        Wait(0.4f);
        Assert.True(ball.velocity.x < -25);
        Assert.Equal(30 * 0.25f / Mathf.Sqrt(1 + 0.25f * 0.25f), ball.velocity.y, 3);

        Input.SetAxis("Vertical", 1);
        Wait(0.1f);
        Player[] rackets = Object.FindObjectsOfType<Player>();
        Assert.Equal(30, rackets.Single(p => p.isLocalPlayer).GetComponent<Rigidbody2D>().velocity.y);
        Assert.Equal(0, rackets.Single(p => !p.isLocalPlayer).GetComponent<Rigidbody2D>().velocity.y);
    }
}
