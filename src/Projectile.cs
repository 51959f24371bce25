/*
 * Flies a physics round that faces its velocity, then explodes either on first contact or, when
 * destroyDelay is set, on a timer while it keeps bouncing. Kill spawns the explosion, copies
 * isRemote to its ExplosionDamage and frees attached children.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour {
    public GameObject explosion;
    public float timeOut = 3f;
    public float destroyDelay;
    public GameObject[] objectsToDestroy;
    ContactPoint contact;
    Quaternion rotation = Quaternion.identity;
    bool exploded;

    [HideInInspector]
    public bool isRemote;

    void Start(){
        if (destroyDelay > 0)
        {
            // Without a delay, timeOut still ends a round that hits nothing.
            Invoke("Kill", destroyDelay);
        }
        else
        {
            Invoke("Kill", timeOut);
        }
    }

    void FixedUpdate ()
    {
        transform.rotation = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity);
    }

    void OnCollisionEnter(Collision collision)
    {
        contact = collision.contacts[0];

        // Kept for the explosion's orientation; it stays identity if no collision happened before
        // Kill.
        rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);

        if(destroyDelay > 0)
        {
            return;
        }
        else
        {
            Kill();
        }

    }

    void Kill()
    {
        // The timer and a collision can both reach Kill; the flag limits the round to one
        // explosion.
        if (exploded)
            return;
        exploded = true;
        GameObject explosionObject = Instantiate(this.explosion, transform.position, rotation);
        explosionObject.GetComponent<ExplosionDamage>().isRemote = isRemote;
        ParticleSystem pSystem = GetComponentInChildren<ParticleSystem>();
        if (pSystem)
            pSystem.Stop();

        // Detaching lets children such as a stopped particle system stay in the scene after the
        // round is destroyed.
        transform.DetachChildren();

        Destroy(gameObject);

        if (objectsToDestroy.Length > 0)
        {
            for (int i = 0; i < objectsToDestroy.Length; i++)
            {
                Destroy(objectsToDestroy[i]);
            }
        }
    }
}
