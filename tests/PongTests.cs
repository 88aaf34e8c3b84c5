/*
 * Boots the Pong scene and checks the ball's bounce and that only the local player's racket
 * answers input.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PongTests : GameTest
{
    [Fact]
    public void BallStartsRightAndBouncesOffTheRacketThatOnlyItsPlayerMoves()
    {
        Scenes.BootPong();
        Rigidbody2D ball = GameObject.Find("Ball").GetComponent<Rigidbody2D>();
        Assert.Equal(30, ball.velocity.x);
        Wait(0.4f);
        Assert.True(ball.velocity.x < -25);
        // After bouncing, the ball keeps speed 30 along (-1, 0.25) normalised, so y = 30 * 0.25 /
        // sqrt(1.0625), about 7.28.
        Assert.Equal(30 * 0.25f / Mathf.Sqrt(1 + 0.25f * 0.25f), ball.velocity.y, 3);

        Do("axis Vertical 1");
        Wait(0.1f);
        Player[] rackets = Object.FindObjectsOfType<Player>();
        // Vertical axis 1 moves only the local racket, at 30.
        Assert.Equal(30, rackets.Single(p => p.isLocalPlayer).GetComponent<Rigidbody2D>().velocity.y);
        Assert.Equal(0, rackets.Single(p => !p.isLocalPlayer).GetComponent<Rigidbody2D>().velocity.y);
    }
}
