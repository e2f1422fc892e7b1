/*
 * Gives a rigidbody a random starting velocity and, whenever it touches an object tagged
 * WallsAndFloors, pushes it away from the contact point with an impulse of fixed size.
 */
using UnityEngine;

/// <summary>
/// The <c>BallForce</c> class.
/// </summary>
public class BallForce : MonoBehaviour
{

    /// <summary>
    /// The <c>forceToAdd</c> represents the force that the 3d ball uses.
    /// </summary>
    public float forceToAdd = 5f;
    Rigidbody rg;
    Transform ballTransfrom;

    /// <summary>
    /// The <c>Start</c> represents the method that gets called when the scene gets loaded.
    /// In <c>Start</c> we save memory by assigning the Rigbody and ballTransform in a variable.
    /// We then start the game by generating a random force between 100% and 0% of the <c>forceToAdd</c>.
    /// </summary>
    void Start()
    {
        rg = GetComponent<Rigidbody>();
        ballTransfrom = GetComponent<Transform>();

        // insideUnitSphere has length at most 1, so the starting speed lies between 0 and
        // forceToAdd, in any direction.
        rg.velocity = Random.insideUnitSphere * forceToAdd;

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
            // World position of the first contact point, where the push is applied.
            Vector3 contactPosition = other.contacts[0].point;
            // Unit vector from the contact toward the centre, times forceToAdd; a floor contact
            // straight below with forceToAdd 5 gives (0, 5, 0).
            Vector3 reflectForce = (ballTransfrom.position - other.contacts[0].point).normalized * forceToAdd;

            // Impulse mode changes momentum at once, so heavier balls gain less speed from the
            // same push.
            rg.AddForceAtPosition(reflectForce, contactPosition, ForceMode.Impulse);
        }
    }
}
