/*
 * Controls a spawned helicopter skin. In Awake it turns every child collider into an inert
 * kinematic part. Each frame it drives the rotor spinners from the body's tilt. On death it
 * releases the parts as physics debris thrown along the player's velocity and notifies the trail.
 * SpawnTrail must run before OnDeath, because OnDeath calls the trail.
 */
using UnityEngine;

public class SkinBehaviour : MonoBehaviour
{
    public AnimationCurve rotationSpeedCurve;
    const string TRAIL_HANDLE = "TrailHandle";

    const string BODY = "Body";

    protected GameObject body;
    protected TrailBehaviour trail;
    protected ParticlePlayer deathParticles;

    SpinBehaviour[] spinners;

    protected virtual void Awake()
    {
        // Each part gets a kinematic, gravity-free Rigidbody, a disabled collider and the shared
        // bounce material, so parts stay still and do not collide until OnDeath.
        Collider[] colliders = GetComponentsInChildren<Collider>();

        foreach(Collider col in colliders)
        {
            Rigidbody r = col.gameObject.AddComponent<Rigidbody>();
            r.useGravity = false;
            r.isKinematic = true;
            col.enabled = false;
            col.material = GameManager.instance.bounce;
        }

        // Requires a direct child named "Body".
        body = transform.Find(BODY).gameObject;
        spinners = GetComponentsInChildren<SpinBehaviour>();
    }

    public Transform SpawnTrail(GameObject trail)
    {
        // The trail is parented under the "TrailHandle" child and centred on it; the returned
        // transform lets the caller position or track it.
        this.trail = Instantiate(trail, transform.Find(TRAIL_HANDLE)).GetComponent<TrailBehaviour>();
        this.trail.transform.localPosition = Vector3.zero;
        return this.trail.transform;
    }

    public virtual void OnUpdate()
    {
        // The curve is sampled at five times the quaternion's z component, not an angle in
        // degrees. Example: z 0.1 samples at 0.5, and the result is scaled by 1500 × deltaTime.
        float angleBonus = rotationSpeedCurve.Evaluate(transform.rotation.z * 5) * 1500 * Time.deltaTime;
        foreach (SpinBehaviour spinner in spinners)
        {
            spinner.Spin(angleBonus);
        }
    }

    public virtual void OnDeath(PlayerController controller)
    {
        // Finds the Rigidbodies added in Awake, each on the same object as its collider.
        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in rigidbodies)
        {
            r.GetComponent<Collider>().enabled = true;
            r.useGravity = true;
            r.isKinematic = false;
            // Example: xVel 0.3 and yVel -0.1 launch every part at (6, -2, 0).
            r.velocity = new Vector3(controller.xVel, controller.yVel, 0) * 20;
        }
        trail.OnDeath();
    }

    private void OnDestroy()
    {
        // deathParticles is protected and only read here; when a derived class has set it, its
        // object is destroyed along with the skin.
        if (deathParticles != null)
            Destroy(deathParticles.gameObject);
    }

}
