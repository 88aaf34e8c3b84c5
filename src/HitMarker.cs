using UnityEngine;

public class HitMarker : MonoBehaviour
{
    public float lifeTime = 1f;

    //POINT TOWARD THE HIT AS SEEN FROM THE CAMERA
    public void InitiateHit(Vector3 hitPos, Transform cam)
    {
        Vector3 seen = Quaternion.Inverse(cam.rotation) * (hitPos - cam.position);
        transform.localRotation = Quaternion.Euler(0, 0, -Mathf.Atan2(seen.x, seen.z) * Mathf.Rad2Deg);
        Destroy(gameObject, lifeTime);
    }
}
