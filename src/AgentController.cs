/*
 * Steers a car toward a target set by SetNewTarget. Each physics step turns it partway toward the
 * target and sets its velocity forward at a fixed speed; with no target it leaves the car
 * untouched.
 */
using UnityEngine;

public class AgentController : MonoBehaviour
{
    public float speed = 15f;
    public float turnLerp = 2f;
    private Transform target;

    public void SetNewTarget(Transform passedTarget)
    {
        target = passedTarget;
    }

    //TURN TOWARD THE TARGET AND DRIVE FORWARD
    void FixedUpdate()
    {
        if (!target)
            return;
        Vector3 toTarget = target.position - transform.position;
        // Yaw is measured from +z, so a target straight along +x gives 90°.
        float wantedAngle = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
        // Each step closes turnLerp times the frame time of the remaining angle, so turning slows
        // as the car lines up.
        transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(transform.eulerAngles.y, wantedAngle, turnLerp * Time.deltaTime), 0);
        GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }
}
