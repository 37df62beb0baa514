using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger placed under an enemy ship. When something on the "Player" layer enters it, that enemy's
/// AI is switched on.
/// </summary>
public class ActivateEnemyZone : MonoBehaviour
{
    protected EnemyShipCombatInteractionController _enemyToActivate;

    protected void Start()
    {
        // Resolved in Start. If no enemy controller is found above the zone, the reference stays
        // null and the zone does nothing.
        _enemyToActivate = GetComponentInParent<EnemyShipCombatInteractionController>();
    }

    public void OnTriggerEnter(Collider other)
    {
        // NameToLayer returns -1 when the layer is not defined, and no object can be on that
        // layer.
        if (_enemyToActivate != null && other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Each entry starts a separate 7 second timer, and earlier timers keep running. The
            // first entry's timer still switches the AI off 7 seconds after it.
            _enemyToActivate.ActivateAI();
        }
    }

}

/// <summary>
/// Handles an enemy ship's combat: shooting in bursts, turning toward and flying after the player, and activation
/// when the player enters its zone.
/// </summary>
public class EnemyShipCombatInteractionController : BasicCombatInteractionController
{

    /*------------------------------------------*/
    /* -------------- PUBLIC VARS --------------*/
    /*------------------------------------------*/

    // Main weapon
    public GameObject mainWeaponProjectilePrefab;
    public List<Transform> blasterPositions;

    // Variables for shooting management and flow testing; we can pair down and change these in the editor later
    public float timeBetweenShots = 0.05f;
    public float timeBetweenShotBursts = 1.5f;
    public int numberOfShotsInABurst = 3;
    protected int _numberOfShotsUsedInThisBurst;
    protected bool _ableToShoot = true;
    protected bool _followPlayer = true;

    // Make configurable
    public float enemyShipSpeed = 2f;

    // Tracking AI activation from player area entry
    protected bool _aiIsActivated;




    /*------------------------------------------*/
    /* -------------- COMBAT -------------------*/
    /*------------------------------------------*/

    protected override void Update()
    {
        base.Update();
        if (_aiIsActivated)
        {
            if (_ableToShoot)
            {
                // The coroutine clears _ableToShoot before its first yield, so later frames cannot
                // start a second one while it waits.
                StartCoroutine("ShootMainWeapon");
            }

            // The ship only turns toward the player while more than 25 units away. Once it gets
            // closer, _followPlayer stays false and the ship keeps flying on its last heading.
            if (Vector3.Distance(transform.position, PlayerPositionReporter.playerPosition) > 25f && _followPlayer)
            {
                transform.LookAt(PlayerPositionReporter.playerPosition);
            }
            else
            {
                Debug.Log("shouldn't be following the player anymore = " + gameObject.name);
                _followPlayer = false;
            }

            // Moves while active, whether or not it is following. For example, at the default 2
            // units per second a 7 second activation covers about 14 units.
            transform.position += transform.forward * Time.deltaTime * enemyShipSpeed;
        }
    }

    public override void ReceiveDamage(int damageToReceive)
    {
        base.ReceiveDamage(damageToReceive);
    }

    // Fires one shot from every blaster, waiting longer after a full burst
    protected IEnumerator ShootMainWeapon()
    {
        _ableToShoot = false;
        // Each volley spawns one projectile per listed blaster, all facing the ship's rotation.
        for (int i = 0; i < blasterPositions.Count; i++)
        {
            Instantiate(mainWeaponProjectilePrefab, blasterPositions[i].position, transform.rotation);
        }
        _numberOfShotsUsedInThisBurst++;

        // With the defaults (3 shots, 0.05 s, 1.5 s), volleys fire at about 0, 0.05 and 0.1 s, and
        // the next burst starts at about 1.6 s.
        if (_numberOfShotsUsedInThisBurst >= numberOfShotsInABurst)
        {
            yield return new WaitForSeconds(timeBetweenShotBursts);
            _numberOfShotsUsedInThisBurst = 0;
        }else
        {
            yield return new WaitForSeconds(timeBetweenShots);
        }

        _ableToShoot = true;
    }




    /*------------------------------------------*/
    /* -------------- AI ACTIVATION ------------*/
    /*------------------------------------------*/

    public void ActivateAI()
    {
        _aiIsActivated = true;

        StartCoroutine("DeactivateAI");
    }

    // Keeps the AI active for a fixed time after the player entered the activation zone, then switches it off again
    public IEnumerator DeactivateAI()
    {
        // The AI stays active for a fixed 7 seconds after each activation.
        yield return new WaitForSeconds(7f);
        _aiIsActivated = false;
    }
}
