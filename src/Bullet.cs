/*
 * Moves a fired round by hand each frame, raycasting the stretch it covered since the last frame.
 * On the first hit it applies an impulse, spawns a matching impact prefab and routes damage by
 * what was struck. AI rounds hitting a player's capsule deal damage through PlayerDamage, and
 * MultiplayerAi targets take head or body damage. When a hit is predicted to kill, the shooter's
 * Kills and the room's team scores are raised through Photon custom properties. Plain AI and
 * player hitboxes get an ApplyDamage call, and hasHit stops all work after the first hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Bullet : MonoBehaviour {
    public GameObject shooter;
    public bool firedByAi;
    [Header("Player to AI body & AI to Player")] public float AIDamageMin = 10f;
    [Header("AI Head")] public float HeadShotDamageMin = 20f;
    [Header("Player DM - If is 4=10 dm body&20dm head player")] public float BulletDamageMin = 7f;
    public int speed = 500;
    public float life = 3f;
    public int impactForce = 10;
    public bool impactHoles = true;
    public List<GameObject> impactObjects = new List<GameObject>();


    /// <summary>
    /// Not set by this class; when false, hits on MultiplayerAi and AI roots deal no damage, though
    /// a bot is still given its target.
    /// </summary>
    [HideInInspector]
    public bool doDamage;
    private Vector3 velocity;
    private Vector3 newPos, oldPos;
    bool hasHit;


    void Start(){
        newPos = transform.position;
        oldPos = newPos;
        velocity = speed * transform.forward;
        Destroy(gameObject,life);
        if (firedByAi) {
            // AI rounds are put on the AiBullet layer so they can be told apart from player rounds
            // by layer.
            gameObject.layer = LayerMask.NameToLayer("AiBullet");
        }
    }

    void Update(){
        if(hasHit){
            return;
        }
        // The round is stepped by hand: at speed 500 and deltaTime 0.02 it covers 10 units, and
        // the ray from oldPos over those 10 units catches anything in between, so thin colliders
        // are not skipped.
        newPos = newPos + velocity * Time.deltaTime;
        Vector3 direVec = newPos - oldPos;
        float dist = direVec.magnitude;
        RaycastHit hit;
        if(dist > 0 && Physics.Raycast(oldPos, direVec, out hit, dist))
        {
            // Snapping to the hit point and setting hasHit makes this the only hit the round ever
            // processes.
            newPos = hit.point;
            hasHit = true;
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);

            if(hit.rigidbody){
                hit.rigidbody.AddForce(transform.forward*impactForce,ForceMode.Impulse);
            }

            if(impactHoles == true){
                for(int i=0; i<impactObjects.Count; i++){
                    // Impact prefabs are chosen by name: a prefab is spawned when its name equals
                    // the struck object's tag, turned so its up axis follows the surface normal.
                    if(hit.transform.tag == impactObjects[i].name){
                        Instantiate(impactObjects[i],hit.point,rotation);
                    }
                }
            }

            // Unity defers object destruction to the end of the frame, so the damage code below
            // still runs.
            Destroy(gameObject);

            float damageMin =AIDamageMin;

            // Struck a player: AI rounds on the capsule deal AIDamageMin through PlayerDamage, and
            // the local player's own rounds hitting itself deal nothing.
            if (hit.collider.GetComponentInParent<PlayerNetworkController>() != null)
            {
                if (hit.collider.CompareTag("Capsule") && firedByAi)
                {
                    // In YouVsBots the bot team scores only when the hit takes HP strictly below
                    // zero; with 10 HP and 10 damage the result is 0 and no point is given.
                    if (hit.transform.root.GetComponent<PlayerDamage>().currentHp - damageMin < 0 && (string)PhotonNetwork.room.CustomProperties["GameMode"] == "YouVsBots")
                    {
                        int t2Score = (int)PhotonNetwork.room.CustomProperties["Team2Score"];
                        t2Score++;
                        ExitGames.Client.Photon.Hashtable team2Props = new ExitGames.Client.Photon.Hashtable() { { "Team2Score", t2Score } };
                        PhotonNetwork.room.SetCustomProperties(team2Props);
                    }
                    hit.transform.root.GetComponent<PlayerDamage>().ICEDoDamage(damageMin);
                    // Returning here skips the rest of the handling, including the SpawnProtection
                    // call and the final move onto the hit point.
                    return;
                }
                if (hit.transform.root.gameObject == RoomMultiplayerMenu.instance.Playerfind && !firedByAi
                    && shooter == RoomMultiplayerMenu.instance.Playerfind)
                {
                    return;
                }
            }

            MultiplayerAi multi = hit.transform.root.GetComponent<MultiplayerAi>();
            // Only the master client retargets a bot that has no target, so the bot that was shot
            // starts attacking the shooter.
            if (hit.transform.root.tag != "Player" && PhotonNetwork.isMasterClient && multi && !multi.objectToAttack) {
                multi.objectToAttack = shooter;
                multi.state = AiStates.Attack;
            }

            if (multi && doDamage)
            {
                // Hits on these two named bones count as head shots and use HeadShotDamageMin.
                if (hit.transform.gameObject.name == "Bone.003" || hit.transform.gameObject.name == "Hat_jnt")
                {
                    if (multi.health > 0)
                    {
                        float damageMinHead = HeadShotDamageMin;
                        float damageMinBody = BulletDamageMin;
                        // A kill is predicted before damage is applied: with 20 health and 20 head
                        // damage, 20 - 20 <= 0, so the local player's Kills goes up by one.
                        if (multi.health - damageMinHead <= 0)
                        {
                            if (hit.transform.root.GetComponent<MultiplayerAi>() != null)
                            {
                                hit.transform.root.gameObject.GetComponent<MultiplayerAi>().DamageAI(damageMinHead,PhotonNetwork.player);
                            }
                            else
                            {
                                hit.transform.root.gameObject.GetPhotonView().RPC("ApplyDamage", PhotonTargets.AllBuffered, damageMinBody);
                            }
                            // Kills is read, incremented and written both into the local table and
                            // through SetCustomProperties so other clients receive it.
                            int kills = (int)PhotonNetwork.player.CustomProperties["Kills"];
                            kills++;
                            PhotonNetwork.player.CustomProperties["Kills"] = kills;
                            ExitGames.Client.Photon.Hashtable playerCustomProps = new ExitGames.Client.Photon.Hashtable() { { "Kills", kills } }; 
                            PhotonNetwork.player.SetCustomProperties(playerCustomProps);

                            if ((string)PhotonNetwork.room.CustomProperties["GameMode"] == "YouVsBots")
                            {
                                // Team1Score is raised by reading the room property, adding one
                                // and writing it back.
                                int t1Score = (int)PhotonNetwork.room.CustomProperties["Team1Score"];
                                t1Score++;
                                ExitGames.Client.Photon.Hashtable team1Props = new ExitGames.Client.Photon.Hashtable() { { "Team1Score", t1Score } };
                                
                                PhotonNetwork.room.SetCustomProperties(team1Props);
                            }
                        }
                        else
                        {
                            float damageMinAi = AIDamageMin;
                            if (hit.transform.root.GetComponent<MultiplayerAi>() != null)
                            {
                                hit.transform.root.gameObject.GetComponent<MultiplayerAi>().DamageAI(damageMinAi,PhotonNetwork.player);
                            }
                            else
                            {
                                hit.transform.root.gameObject.GetPhotonView().RPC("ApplyDamage", PhotonTargets.AllBuffered, damageMinBody);
                                Debug.Log("PLAYER DAMAGE");
                            }
                        }
                    }
                }
                else
                {                                
                        // Body hits on a bot use the same kill prediction with AIDamageMin: a bot
                        // at 10 health hit for 10 counts as a kill.
                        if(multi.health > 0)               
                        {
                        float damageMinAi = AIDamageMin;
                        float damageMinHead = HeadShotDamageMin;
                        float damageMinBody = BulletDamageMin;
                        if (multi.health - damageMinAi <= 0)
                            {
                                if (hit.transform.root.GetComponent<MultiplayerAi>() != null)
                                {
                                    hit.transform.root.gameObject.GetComponent<MultiplayerAi>().DamageAI(damageMinAi,PhotonNetwork.player);
                                }
                                else
                                {
                                    hit.transform.root.gameObject.GetPhotonView().RPC("ApplyDamage", PhotonTargets.AllBuffered, damageMinBody);
                                }

                                int kills = (int)PhotonNetwork.player.CustomProperties["Kills"];
                                kills++;
                                PhotonNetwork.player.CustomProperties["Kills"] = kills;
                                ExitGames.Client.Photon.Hashtable playerCustomProps = new ExitGames.Client.Photon.Hashtable() { { "Kills", kills } }; 
                                PhotonNetwork.player.SetCustomProperties(playerCustomProps);

                                if ((string)PhotonNetwork.room.CustomProperties["GameMode"] == "YouVsBots")
                                {
                                    int t1Score = (int)PhotonNetwork.room.CustomProperties["Team1Score"];
                                    t1Score++;
                                    ExitGames.Client.Photon.Hashtable team1Props = new ExitGames.Client.Photon.Hashtable() { { "Team1Score", t1Score } };
                                
                                    PhotonNetwork.room.SetCustomProperties(team1Props);
                                }

                            }
                            else
                            {
                                if (hit.transform.root.GetComponent<MultiplayerAi>() != null)
                                {
                                    hit.transform.root.gameObject.GetComponent<MultiplayerAi>().DamageAI(damageMinAi,PhotonNetwork.player);
                                }
                                else
                                {
                                    hit.transform.root.gameObject.GetPhotonView().RPC("ApplyDamage", PhotonTargets.AllBuffered, damageMinBody);
                                    Debug.Log(">=0");
                                }
                            }
                        }
                }
                
            }
            else if (doDamage && hit.transform.root.GetComponent<AI>())
            {
                // AI takes whole damage points; the cast drops the fraction, so 10.7 becomes 10.
                hit.transform.root.GetComponent<AI>().ApplyDamage((int)AIDamageMin);
            }
            else if (hit.transform.root.GetComponent<PlayerNetworkController>())
            {
                float damageMinAi = AIDamageMin;
                float damageMinHead = HeadShotDamageMin;
                float damageMinBody = BulletDamageMin;
                // Only colliders carrying HitBox pass damage on; SendMessageUpwards with
                // DontRequireReceiver raises no error when no parent handles ApplyDamage.
                if (hit.transform.GetComponent<HitBox>())
                {
                    if (hit.transform.root.GetComponent<MultiplayerAi>() != null)
                    {
                        hit.transform.root.gameObject.GetComponent<MultiplayerAi>().DamageAI(damageMinHead,PhotonNetwork.player);
                    }
                    else
                    {
                        hit.transform.SendMessageUpwards("ApplyDamage", damageMinBody,SendMessageOptions.DontRequireReceiver);
                    }
                }
            }

            // SpawnProtection /////////////////////////////////////////////////
            if (hit.collider.GetComponent<SpawnProtection>() != null)
            {
                hit.collider.GetComponent<SpawnProtection>().GetHit();
            }


            Destroy(gameObject, 1);
        }

        // oldPos takes the position drawn last frame, so the next ray starts where the round was
        // before it moves to newPos.
        oldPos = transform.position;

        transform.position = newPos;

    }
}
