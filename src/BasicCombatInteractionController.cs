/*
 * Routes physics contacts from a unit's collider to its combat script and turns them into damage.
 * CollisionListener.Awake takes the serialized collider or the first one found on this object or
 * its children. If that collider sits on another GameObject, it reuses or adds a
 * CollisionForwarder there and points it back at itself, so contacts reach the listener.
 * BasicCombatInteractionController overrides both callbacks to take the other unit's
 * collisionDamage, and its Update destroys the object once health drops to zero or below.
 */
using UnityEngine;

public class CollisionForwarder : MonoBehaviour
{
    protected CollisionListener _listener;

    public void Initialize(CollisionListener cl)
    {
        _listener = cl;
    }

    /// <summary>
    /// Initialize must run before any contact; until then _listener is null and this call throws.
    /// </summary>
    protected void OnCollisionEnter(Collision collision)
    {
        _listener.OnCollisionEnter(collision);
    }

    protected void OnTriggerEnter(Collider other)
    {
        _listener.OnTriggerEnter(other);
    }

}
public abstract class CollisionListener : MonoBehaviour
{
    [SerializeField]
    protected Collider _associatedCollider;

    protected virtual void Awake()
    {
        if (_associatedCollider == null)
        {
            // A Collider must exist on this object or a child, otherwise the next line throws on
            // null.
            _associatedCollider = GetComponentInChildren<Collider>();
            
            // A collider on this same GameObject delivers its messages here directly, so no
            // forwarder is needed.
            if (_associatedCollider.gameObject != gameObject)
            {
                CollisionForwarder cf = _associatedCollider.gameObject.GetComponent<CollisionForwarder>();
                
                if (cf == null)
                {
                    cf = _associatedCollider.gameObject.AddComponent<CollisionForwarder>();
                }
                
                // Initialize overwrites the forwarder's listener, so when several listeners share
                // one collider only the last to run Awake gets the events.
                cf.Initialize(this);
                return;
            }
        }else if (_associatedCollider.gameObject != gameObject)
        {
            CollisionForwarder cf = _associatedCollider.gameObject.GetComponent<CollisionForwarder>();
            
            if (cf == null)
            {
                cf = _associatedCollider.gameObject.AddComponent<CollisionForwarder>();
            }
            
            cf.Initialize(this);
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {

    }

    public virtual void OnTriggerEnter(Collider other)
    {

    }

}


/// <summary>
/// Script on all units; handles the combat-related interactions the unit encounters.
/// Base version just handles taking damage and self destructing at 0 health.
/// Receives collision messages directly or through a CollisionForwarder on the collider's GameObject.
/// </summary>
public class BasicCombatInteractionController : CollisionListener
{

    /*------------------------------------------*/
    /* --------------- PUBLIC VARS ------------ */
    /*------------------------------------------*/

    // Basic Combat Stats
    public int health = 100;

    // Damage dealt to any unit this one collides with
    public int collisionDamage = 15;




    /*-------------------------------------------*/
    /* --------- COLLISION AND DAMAGE ------------*/
    /*-------------------------------------------*/

    // Enemy activation zones are ignored; any other unit we collide with deals its collision damage to us
    public override void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<ActivateEnemyZone>() == null)
        {
            // Searching upward lets a hit on a child collider resolve to the owning unit's
            // controller.
            BasicCombatInteractionController collidingUnit = collision.gameObject.GetComponentInParent<BasicCombatInteractionController>();

            if (collidingUnit != null)
            {
                ReceiveDamage(collidingUnit.collisionDamage);
            }
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<ActivateEnemyZone>() == null)
        {
            BasicCombatInteractionController collidingUnit = other.gameObject.GetComponentInParent<BasicCombatInteractionController>();

            if (collidingUnit != null)
            {
                ReceiveDamage(collidingUnit.collisionDamage);
            }
        }
    }

    public virtual void ReceiveDamage(int damageToReceive)
    {
        Debug.Log("ReceiveDamage : " + gameObject.name);
        // Health is not clamped and can go negative: 100 health after 7 hits of 15 becomes -5, and
        // the next Update destroys the unit.
        health -= damageToReceive;
    }




    /*----------------------------*/
    /* --------- CLEANUP -------- */
    /*----------------------------*/

    protected virtual void Update()
    {
        if (health <= 0)
        {
            SelfDestruct();
        }
    }

    public void SelfDestruct()
    {
        // Destroy only takes effect at the end of the frame; deactivating first stops further
        // updates and contacts until then.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

}
