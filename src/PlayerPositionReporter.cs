using UnityEngine;

/// <summary>
/// Sits on the player's ship and publishes its world position every frame, so enemies can find the player.
/// </summary>
public class PlayerPositionReporter : MonoBehaviour
{
    /*------------------------------------------*/
    /* ------------ BASIC PROPERTIES ------------*/
    /*------------------------------------------*/

    public static Vector3 playerPosition;



    /*------------------------------------------*/
    /* --------------- UPDATE --------------------*/
    /*------------------------------------------*/

    protected void Update()
    {
        playerPosition = transform.position;
    }
}
