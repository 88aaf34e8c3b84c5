using Mirror;
using UnityEngine;

public class Player : NetworkBehaviour
{
    public float speed = 30;

    void FixedUpdate()
    {
        // dont use OnSerialize/OnDeserialize because client owns
        // the position and not the server

        // local player client authority handles it locally
        if (!isLocalPlayer) return;

        // for 2D rigidbodies, the right directions to move on are up and down,
        // not forward and backward (z) as in 3D rigidbodies
        float v = Input.GetAxisRaw("Vertical");

        GetComponent<Rigidbody2D>().velocity = new Vector2(0, v) * speed;
    }
}
