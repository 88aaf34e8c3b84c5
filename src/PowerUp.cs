/*
 * Only declares the power-up kinds, in the same order as the guns in Scenes.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
    public enum PowerUpTypes { Rocket, Uzi, Sniper, Pistol, Ak }
}
