/*
 * Moves its object each frame once ActivatePhysics is called: velocity starts at initialVelocity,
 * gravity lowers its y, and position follows, scaled by Time.deltaTime.
 */
using UnityEngine;

/// <summary>Once activated, its object falls under gravity, pushed off with initialVelocity.</summary>
public class PhysicsComponent : MonoBehaviour
{
    public Vector3 initialVelocity = new Vector3(0f, 2f, 0f);
    public float gravity = 9.8f;

    private Vector3 velocity;
    private bool active;

    public void ActivatePhysics()
    {
        velocity = initialVelocity;
        active = true;
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        // Velocity changes before position, so each frame moves at the already-slowed speed.
        velocity.y -= gravity * Time.deltaTime;
        transform.position += velocity * Time.deltaTime;
    }
}
