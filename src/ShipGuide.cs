using UnityEngine;

/// <summary>
/// The player ship's parent object: the ship flies inside it and may stray from its center
/// no more than MaxXDist sideways and MaxYDist up or down.
/// </summary>
public class ShipGuide : MonoBehaviour
{
    /*------------------------------------------*/
    /* ------------- PUBLIC VARIABLES ----------*/
    /*------------------------------------------*/
    [SerializeField]
    protected float _maxXDist = 10f;

    [SerializeField]
    protected float _maxYDist = 5f;

    // The ship flying inside this guide; it registers itself on Awake
    public ShipController Ship_Controller;



    /*------------------------------------------*/
    /* ------------- PROPERTIES ----------------*/
    /*------------------------------------------*/

    public float MaxXDist
    {
        get {return _maxXDist;}
    }

    public float MaxYDist
    {
        get {return _maxYDist;}
    }
}
