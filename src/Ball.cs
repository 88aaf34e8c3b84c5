using Mirror;
using UnityEngine;

public class Ball : NetworkBehaviour
{
    public float speed = 30;

    [ServerCallback]
    void Start()
    {
        // only simulate ball on server
        if (!NetworkServer.active) return;

        GetComponent<Rigidbody2D>().velocity = Vector2.right * speed;
    }

    float HitFactor(Vector2 ballPos, Vector2 racketPos,
                     float racketHeight)
    {
        // y delta between ball position and racket position
        return (ballPos.y - racketPos.y) / racketHeight;
    }

    // only simulate ball on server
    [ServerCallback]
    void OnCollisionEnter2D(Collision2D col)
    {
        // only simulate ball on server
        if (!NetworkServer.active) return;

        if (col.transform.GetComponent<Player>())
        {
            // get hit factor
            float y = HitFactor(transform.position, col.transform.position, col.collider.bounds.size.y);

            // direction decided by which side was hit (left: +1, right: -1)
            float x = col.relativeVelocity.x > 0 ? 1 : -1;

            // calculate direction, set length to 1
            var dir = new Vector2(x, y).normalized;

            // set velocity with dir * speed
            GetComponent<Rigidbody2D>().velocity = dir * speed;
        }
    }
}
