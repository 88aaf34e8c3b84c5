/*
 * Drives a car on its owning client from touch input, holds the synced name and health, keeps the
 * radar markers over the car, and switches the shown weapon on the server. Links to the match,
 * HUD, radar and controls come through public fields and setters. MatchManager marks bots with
 * isABotCar and adds AgentController to drive them.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class CarControllerMobile : NetworkBehaviour
{
    /// <summary>
    /// SyncVars are written on the server and copied to clients; this default matches the header
    /// text built with the prefab.
    /// </summary>
    [SyncVar] private string carName = "Bot - Car";
    [SyncVar] private float health = 100f;
    public Text nameHeader;
    public Projector neonProjector;
    public float speed = 20f;
    public float turnSpeed = 90f;
    public PlayerObjectNetwork playerObj;
    public HudController hud;
    public JoyStick myTouchControls;
    private MatchManager man;
    private bool isBot;
    private Transform radarView, radarTarget;
    private WeaponController activeWeapon;

    public string GetCarName()
    {
        return carName;
    }

    [Command]
    public void CmdSetCarName(string passedName)
    {
        carName = passedName;
    }

    [Command]
    public void CmdNameChanged()
    {
        // As a Command this runs on the server, so the server's header takes the synced name.
        nameHeader.text = carName;
    }

    public void HeaderState(bool state)
    {
        nameHeader.gameObject.SetActive(state);
    }

    public float GetHealth()
    {
        return health;
    }

    public bool IsCarEnabled()
    {
        return enabled;
    }

    //SKIDMARK AND NEON CHOSEN IN THE MENU
    public void UpdateAttachments(int sid, int nid)
    {
        // Both indexes read the same MatchDataTransfer.attachments list. sid picks a skidmark
        // object to copy onto the car, and an entry without one adds nothing.
        GameObject skidmark = MatchDataTransfer.attachments[sid].skidmarkObject;
        if (skidmark)
            Instantiate(skidmark, transform);
        neonProjector.material = MatchDataTransfer.attachments[nid].neonMaterial;
        // Neon index 0 hides the projector, though its material is still assigned.
        neonProjector.gameObject.SetActive(nid != 0);
    }

    public void isABotCar(bool passed)
    {
        isBot = passed;
    }

    public void SetManager(MatchManager passed)
    {
        man = passed;
    }

    public void SetRadars(Transform view, Transform target)
    {
        radarView = view;
        radarTarget = target;
    }

    void FixedUpdate()
    {
        // Only the copy with authority that also has touch controls steers here; other copies are
        // left to the network or other scripts.
        if (!hasAuthority || !myTouchControls)
            return;
        Vector2 input = myTouchControls.GetInput();
        // Input x turns at turnSpeed degrees per second and y scales the forward speed. Input
        // (0.5, 1) turns 45°/s and moves at 20 units/s; y = 0 stops the car, since velocity is set
        // rather than added.
        transform.Rotate(0, input.x * turnSpeed * Time.deltaTime, 0);
        GetComponent<Rigidbody>().velocity = transform.forward * input.y * speed;
    }

    void LateUpdate()
    {
        if (!radarView)
            return;
        // The radar markers copy the car's x and z and keep their own height.
        radarView.position = new Vector3(transform.position.x, radarView.position.y, transform.position.z);
        radarTarget.position = new Vector3(transform.position.x, radarTarget.position.y, transform.position.z);
    }

    [Command]
    public void CmdAssignWeapon(string weaponName)
    {
        // An unknown weapon name leaves the current weapon in place. Otherwise the old weapon is
        // hidden before the new one shows, and the HUD, if linked, is told.
        WeaponController weapon = GetComponent<WeaponManager>().GetWeapon(weaponName);
        if (!weapon)
            return;
        if (activeWeapon)
            activeWeapon.gameObject.SetActive(false);
        activeWeapon = weapon;
        activeWeapon.gameObject.SetActive(true);
        if (hud)
            hud.NewGun(weaponName);
    }
}
