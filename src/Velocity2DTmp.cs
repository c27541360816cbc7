/*
 * Freezes and restores a 2D rigidbody. Pause copies its linear and angular velocity into an added
 * Velocity2DTmp component, makes the body kinematic and zeroes its motion. Resume copies the saved
 * values back, turns physics back on and removes that component.
 */
using UnityEngine;

public class Velocity2DTmp : MonoBehaviour
{
    private float _angularVelocity;
    private Vector2 _velocity;

    public float AngularVelocity
    {
        get { return _angularVelocity; }
    }

    public Vector2 Velocity
    {
        get { return _velocity; }
    }

    public void Set(Rigidbody2D rigidbody2D)
    {
        _angularVelocity = rigidbody2D.angularVelocity;
        _velocity = rigidbody2D.velocity;
    }
}

public static class Rigidbody2DExtension
{
    public static void Pause(this Rigidbody2D rigidbody2D, GameObject gameObject)
    {
        // The snapshot is taken before the zeroing below, otherwise the saved values would already
        // be zero.
        gameObject.AddComponent<Velocity2DTmp>().Set(rigidbody2D);
        rigidbody2D.isKinematic = true;
        gameObject.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        gameObject.GetComponent<Rigidbody2D>().angularVelocity = 0.0f;
    }

    public static void Resume(this Rigidbody2D rigidbody2D, GameObject gameObject)
    {
        // Without a prior Pause there is nothing to restore, so the body is left untouched.
        if (gameObject.GetComponent<Velocity2DTmp>() == null)
        {
            return;
        }

        rigidbody2D.velocity = gameObject.GetComponent<Velocity2DTmp>().Velocity;
        rigidbody2D.angularVelocity = gameObject.GetComponent<Velocity2DTmp>().AngularVelocity;
        rigidbody2D.isKinematic = false;
        Object.Destroy(gameObject.GetComponent<Velocity2DTmp>());
    }
}
