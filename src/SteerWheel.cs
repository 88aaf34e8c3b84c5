/*
 * Turns touch drags into steering. Pointer angles around the wheel's centre add up into a clamped
 * wheel angle, and the pointer being above or below the centre chooses forward or reverse.
 * GetSteerInput reports both, and releasing resets them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//Steer from top to go forward and from bottom to reverse
public class SteerWheel : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public float maxAngle = 180f;
    private float wheelAngle, lastPointerAngle, vertical;

    float PointerAngle(PointerEventData ped)
    {
        Vector2 fromCentre = ped.position - (Vector2)transform.position;
        // The angle is measured clockwise from straight up, so a pointer right of the centre gives
        // 90.
        return Mathf.Atan2(fromCentre.x, fromCentre.y) * Mathf.Rad2Deg;
    }

    public void OnPointerDown(PointerEventData ped)
    {
        lastPointerAngle = PointerAngle(ped);
        OnDrag(ped);
    }

    public void OnDrag(PointerEventData ped)
    {
        float pointerAngle = PointerAngle(ped);
        // DeltaAngle takes the short way round, so moving from 170° to -170° adds 20° rather than
        // -340°.
        wheelAngle = Mathf.Clamp(wheelAngle + Mathf.DeltaAngle(lastPointerAngle, pointerAngle), -maxAngle, maxAngle);
        lastPointerAngle = pointerAngle;
        vertical = ped.position.y >= transform.position.y ? 1 : -1;
        transform.localRotation = Quaternion.Euler(0, 0, -wheelAngle);
    }

    public void OnPointerUp(PointerEventData ped)
    {
        wheelAngle = 0;
        vertical = 0;
        transform.localRotation = Quaternion.identity;
    }

    public Vector2 GetSteerInput()
    {
        // x lies in [-1, 1]: a wheel turned 90° of a 180° maximum gives 0.5.
        return new Vector2(wheelAngle / maxAngle, vertical);
    }
}
