/*
 * Runs once when an explosion object appears: it damages everything in a sphere with linear
 * falloff, pushes rigidbodies outward, briefly plays the particle system and then removes itself.
 * Damage is dealt only when isRemote is false, which Projectile copies from its own flag, so
 * copies marked remote only push bodies and show effects.
 */
using System.Collections;
using UnityEngine;

public class ExplosionDamage : MonoBehaviour {
    public float explosionRadius = 5f;
    public float explosionPower = 10f;
    public float explosionDamage = 100f;
    public float explosionTimeout = 2f;

    private GameObject player1;

    public bool isRemote;
    IEnumerator Start ()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
        // Each collider is handled on its own, so a target with several colliders in range is
        // damaged once per collider.
        foreach (Collider hit in colliders)
        {
            // Distance is measured to the nearest point of each collider's bounds: with radius 5,
            // a point 2 away gives falloff 0.6 and 60 of 100 damage, and anything 5 or more away
            // gets 0.
            float dist = Vector3.Distance(hit.ClosestPointOnBounds(explosionPos), explosionPos);
            float falloff = 1 - Mathf.Clamp01(dist / explosionRadius);
            float damage = falloff * explosionDamage;

            if (!isRemote)
            {
                MultiplayerAi enemyScript = hit.transform.root.GetComponent<MultiplayerAi>();
                if (enemyScript != null)
                {
                    if (enemyScript.health > 0)
                    {
                        // Damage is cut to whole points, so 59.9 counts as 59; if that empties the
                        // bot's health the local player's Kills goes up.
                        if ((enemyScript.health) - (int)damage <= 0)
                        {
                            enemyScript.DamageAI((int)damage,PhotonNetwork.player);

                            int kills = (int)PhotonNetwork.player.CustomProperties["Kills"];
                            kills++;
                            PhotonNetwork.player.CustomProperties["Kills"] = kills;
                            ExitGames.Client.Photon.Hashtable playerCustomProps = new ExitGames.Client.Photon.Hashtable() { { "Kills", kills } }; 
                            PhotonNetwork.player.SetCustomProperties(playerCustomProps);
                        }
                        else
                        {
                            enemyScript.DamageAI((int)damage,PhotonNetwork.player);
                        }
                    }
                }
                else if (hit.transform.root.GetComponent<AI>())
                {
                    AI enemyScript2 = hit.transform.root.GetComponent<AI>();
                    if (enemyScript2.health - (int)damage <= 0)
                    {
                        enemyScript2.ApplyDamage((int)damage);
                    }
                    else
                    {
                        enemyScript2.ApplyDamage((int)damage);
                    }
                }
                else if (hit.transform.root.gameObject != RoomMultiplayerMenu.instance.Player)
                {
                    if (hit.transform.root.GetComponent<PlayerNetworkController>())
                    {
                        if ((string)PhotonNetwork.room.CustomProperties["GameMode"] == "DM" || 
                            hit.transform.root.GetComponent<PlayerNetworkController>().playerTeam != RoomMultiplayerMenu.instance.Player.GetComponent<PlayerNetworkController>().playerTeam)
                        {
                            hit.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else
                    {
                        hit.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // Apply explosion physics
        Collider[] collidersTwo = Physics.OverlapSphere(explosionPos, explosionRadius);
        foreach (Collider hit in collidersTwo)
        {
            if (hit.GetComponent<Rigidbody>())
            {
                // A second sphere query pushes every rigidbody in range, with an upward modifier
                // of 3 that lifts bodies as well.
                hit.GetComponent<Rigidbody>().AddExplosionForce(explosionPower, explosionPos, explosionRadius, 3.0f);
            }

        }
        if (GetComponent<ParticleSystem>())
        {
            GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.5f);
            GetComponent<ParticleSystem>().Stop();
        }

        // The timeout counts from after the particle wait, so with a particle system the object
        // lives 2.5 seconds by default.
        Destroy(gameObject, explosionTimeout); //Clean up.
    }
}
