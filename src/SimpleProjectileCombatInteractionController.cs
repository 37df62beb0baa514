using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A projectile that is launched along the aiming direction on spawn and destroys itself after a set duration.
/// </summary>
public class SimpleProjectileCombatInteractionController : BasicCombatInteractionController
{

    /*---------------------------*/
    /* ------ PUBLIC VARS -------*/
    /*--------------------------*/

    // Movement velocity settings
    public float movementVelocity = 80f;

    // Maximum lifespan (in seconds) before automatically deactivating
    public float duration = 1f;




    /*---------------------------*/
    /* -------- PRIVATE ---------*/
    /*---------------------------*/

    protected Rigidbody _associatedRigidbody;




    /*--------------------------*/
    /* -------- INIT ------------*/
    /*--------------------------*/

    // Make it fly towards where the player is aiming - initial launch estimate
    protected override void Awake()
    {
        // Runs the base collider setup first, so hits register from the first physics step.
        base.Awake();
        // ShipController.Instance must exist whenever this projectile spawns. The direction set
        // here replaces the rotation passed to Instantiate, because Awake runs inside Instantiate.
        transform.forward = -ShipController.Instance.BlasterAngleFromReticle;

        _associatedRigidbody = GetComponentInChildren<Rigidbody>();
        // VelocityChange ignores mass. At the default 80 units per second over a 1 second
        // duration, the projectile travels about 80 units.
        _associatedRigidbody.AddForce(transform.forward * movementVelocity, ForceMode.VelocityChange);

        // The lifetime counts from spawn. Before it ends, the projectile is destroyed only if
        // collision damage brings its health to 0.
        StartCoroutine("DestroyAfterDelay");
    }




    /*------------------------------*/
    /* ---------- BEHAVIOUR --------*/
    /*------------------------------*/

    protected override void Update()
    {
        base.Update();
    }




    /*---------------------------*/
    /* -------- CLEANUP ---------*/
    /*---------------------------*/

    protected IEnumerator DestroyAfterDelay()
    {
        yield return new WaitForSeconds(duration);
        SelfDestruct();
    }

}
