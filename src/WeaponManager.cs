/*
 * Maps five weapon names to their WeaponController slots and, on the client that controls this
 * car, forwards a chosen name to the car's server command. Start must cache the
 * CarControllerMobile before ActivateWeapon runs, and GetWeapon turns a name back into its
 * controller.
 */
using System;
using UnityEngine;
using Mirror;

public class WeaponManager : NetworkBehaviour
{
    public WeaponController rocket;
    public WeaponController uzi;
    public WeaponController sniper;
    public WeaponController pistol;
    public WeaponController ak;

    /// <summary>
    /// Set only in Start, so this object needs a CarControllerMobile.
    /// </summary>
    CarControllerMobile car;

    void Start()
    {
        car = gameObject.GetComponent<CarControllerMobile>();
    }


    // activates weapon passed upon input
    public void ActivateWeapon (String weapon)
    {
        // Only the client with authority may request a weapon; others return silently.
        if (!hasAuthority)
            return;

        // Matching is case-sensitive: "rocket" matches nothing and sends no request.
        switch (weapon)
        {
            case "Rocket":
                car.CmdAssignWeapon("Rocket");
                break;
            case "Uzi":
                car.CmdAssignWeapon("Uzi");
                break;
            case "Sniper":
                car.CmdAssignWeapon("Sniper");
                break;
            case "Pistol":
                car.CmdAssignWeapon("Pistol");
                break;
            case "Ak":
                car.CmdAssignWeapon("Ak");
                break;
        }
    }

    public WeaponController GetWeapon(string passedWeaponName)
    {
        switch (passedWeaponName)
        {
            case "Rocket":
                return rocket;
            case "Uzi":
                return uzi;
            case "Sniper":
                return sniper;
            case "Pistol":
                return pistol;
            case "Ak":
                return ak;
        }
        // Unknown names give null, so callers must check the result.
        return null;
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return base.OnSerialize(writer, forceAll);
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

}
