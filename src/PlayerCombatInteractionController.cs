using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the player's shooting and the feedback for taking damage.
/// </summary>
public class PlayerCombatInteractionController : BasicCombatInteractionController
{

    /*--------------------------*/
    /* -------- PUBLIC VARS ------ */
    /*--------------------------*/

    // To make it a little more smooth in regards to taking damage when touching an enemy unit, it'll have a small invulnerability window after taking a hit between hits
    public float invulnerabilityWindow = 1f;

    // Main weapon
    public GameObject mainWeaponProjectilePrefab;
    public List<Transform> blasterPositions;

    // Variables for shooting management and flow testing; we can pair down and change these in the editor later
    public float timeBetweenShots = 0.05f;
    protected bool _ableToShoot = true;

    // Sound for combat
    [SerializeField]
    protected AudioSource _blasterNoise;



    /*---------------------------*/
    /* -------- COMBAT -----------*/
    /*---------------------------*/

    protected override void Update()
    {
        base.Update();

        // Holding Shoot fires a volley every timeBetweenShots seconds, about 20 per second at the
        // default 0.05, limited by frame rate.
        if (_ableToShoot && InputManager.Instance.Shoot)
        {
            StartCoroutine("ShootMainWeapon");
        }
    }

    public override void ReceiveDamage(int damageToReceive)
    {
        // The player gets a short invulnerability window after each hit

        base.ReceiveDamage(damageToReceive);

        // Invulnerability works by disabling the collider. During the window no collisions or
        // triggers register for the player, including enemy activation zones.
        StartCoroutine("TemporarilyDisableCollider");
    }

    protected IEnumerator TemporarilyDisableCollider()
    {
        // This is the collider resolved in the base Awake, which may sit on a child object.
        _associatedCollider.enabled = false;
        yield return new WaitForSeconds(invulnerabilityWindow);
        _associatedCollider.enabled = true;
    }

    protected IEnumerator ShootMainWeapon()
    {
        _ableToShoot = false;
        for (int i = 0; i < blasterPositions.Count; i++)
        {
            Instantiate(mainWeaponProjectilePrefab, blasterPositions[i].position, transform.rotation);
            // Play restarts the same AudioSource for every blaster, so a volley produces one sound
            // however many blasters there are.
            _blasterNoise.Play();
        }
        yield return new WaitForSeconds(timeBetweenShots);
        _ableToShoot = true;
    }

}
