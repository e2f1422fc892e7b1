/*
 * Gives a rigidbody a random starting velocity in the XY plane and, on touching an object tagged
 * WallsAndFloors, pushes it away from the contact point by a fixed speed change.
 */
using UnityEngine;
/// <summary>
/// The <c>PuckForce</c> class.
/// </summary>
public class PuckForce : MonoBehaviour
{
    /// <summary>
    /// The <c>forceToAdd</c> represents the force that the 2d puck uses.
    /// </summary>
    public float forceToAdd;
    Rigidbody rg;
    Transform puckTransfrom;

    /// <summary>
    /// The <c>Start</c> represents the method that gets called when the scene gets loaded.
    /// In <c>Start</c> we save memory by assigning the Rigbody and puckTransform in a variable.
    /// We then start the game by generating a random force between 100% and 0% of the <c>forceToAdd</c>.
    /// </summary>
    void Start()
    {
        rg = GetComponent<Rigidbody>();
        puckTransfrom = GetComponent<Transform>();
        // insideUnitCircle is a Vector2, so the starting velocity has z = 0 and a speed of at most
        // forceToAdd.
        rg.velocity = Random.insideUnitCircle * forceToAdd;

    }

    /// <summary>
    /// The <c>OnCollisionEnter</c> allows us to generate the proper bound based off of what we collided with.
    /// This method is used so the ball can know its position and generate the force needed to go the other way.
    /// </summary>
    /// <param name="other">
    /// The <c>other</c> is an object that is always linked to the class.
    /// <c>other</c> is the way the class knows what it is colliding with.
    /// </param>
    void OnCollisionEnter(Collision other)
    {
        if (other.collider.tag == "WallsAndFloors")
        {
            Vector3 contactPosition = other.contacts[0].point;
            // Unit vector from the contact toward the centre, times forceToAdd; a wall contact
            // directly to the left with forceToAdd 3 gives (3, 0, 0).
            Vector3 reflectForce = (puckTransfrom.position - other.contacts[0].point).normalized * forceToAdd;

            // VelocityChange ignores mass, so every puck gets the same change in speed,
            // forceToAdd, whatever its weight.
            rg.AddForceAtPosition(reflectForce, contactPosition, ForceMode.VelocityChange);
        }
    }
}
