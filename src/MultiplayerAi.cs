/*
 * Drives a networked enemy on a NavMesh. The master client runs a small state machine every frame:
 * Idle patrols or waits for a target, and Attack chases it and then strikes or shoots. Other
 * clients only ease toward the position, rotation and clip name streamed from the owner. Melee
 * hits go through DoAttack and its helper coroutines Escape and ToggleAttack, which share the
 * isAttacking flag; gun users broadcast GGO so every client plays the burst. Damage arrives as a
 * buffered ApplyDamage RPC; on a kill the owner swaps the enemy for a networked ragdoll and the
 * killer's client raises its team score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine.AI;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Awake and Update read both components without null checks, so these attributes make Unity add
/// them whenever the script is attached.
/// </summary>
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(NavMeshAgent))]
public class MultiplayerAi : Photon.MonoBehaviour
{
    /// <summary>
    /// Lowered only by ApplyDamage; once it reaches zero or below, the master's Update stops
    /// driving the state machine.
    /// </summary>
    public float health = 100;
    /// <summary>
    /// When true, Idle picks a target only within aggroSoundDistance; when false, the nearest
    /// player is chosen at any range.
    /// </summary>
    public bool patrols;
    /// <summary>
    /// Selects the raycast-and-shoot branch of OnUpdateAttack instead of the melee DoAttack path.
    /// </summary>
    public bool usesGuns;

    [Header("Damage")]
    public float MinDamage = 3f;
    public float MaxDamage = 10f;
    [Header("End Damage")]
    public int killMoneyReward = 100;
    public int killXpReward = 10;

    public int killHeadshotMoneyReward = 100;
    public int killHeadshotXpReward = 10;

    public bool isBoss;

    /// <summary>
    /// Spawned by name through PhotonNetwork.Instantiate, so the prefab must be loadable under that
    /// name.
    /// </summary>
    public GameObject ragdoll;
    /// <summary>
    /// Set from the agent's inspector speed in Awake, then replaced by the walk clip's walkSpeed
    /// the first time GetClip("Walk") runs.
    /// </summary>
    public float defaultSpeed;

    public float runSpeed = 5;
    /// <summary>
    /// In Attack the enemy runs only while run is true and the target is farther than this; with
    /// 10, a target 12 units away gets Run and one 8 units away gets Walk.
    /// </summary>
    public float distanceToWalk = 10;

    public bool run = false;

    /// <summary>
    /// Radius handed to RandomPointOnNavMesh, so each new patrol point lies about this far away
    /// horizontally.
    /// </summary>
    public int distanceToNextPatrolPoint;

    public GameObject objectToAttack;

    /// <summary>
    /// Update's switch handles only Idle and Attack, so while this is nul (the default, and during
    /// React) the master neither moves nor retargets.
    /// </summary>
    public AiStates state = AiStates.nul;

    public new Animation animation;

    private NavMeshAgent navMeshAgent;
    /// <summary>
    /// The inspector stopping distance. The gun branch shrinks the stopping distance to 1 to close
    /// in for a clear shot, and this value restores it.
    /// </summary>
    private float originalStopDist;

    public Clip[] clips;

    /// <summary>
    /// Picked once and then kept, so each enemy keeps one walk style and one speed.
    /// </summary>
    private WalkClip walkClip;
    public WalkClip[] walkClips;

    public AttackClip[] attackClips;
    /// <summary>
    /// Picked again on every GetClip("Attack"); ToggleAttack reads its length.
    /// </summary>
    private AttackClip attackClip;

    /// <summary>
    /// Wind-up delay between starting the attack animation and dealing damage or firing. It is
    /// written by GetClip("Attack"), so that call must come before any wait that reads it.
    /// </summary>
    private float secondsToDoAttack;

    /// <summary>
    /// Negative infinity in every axis means no network position has arrived yet; the first one
    /// received snaps the enemy instead of lerping.
    /// </summary>
    private Vector3 realPosition = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

    /// <summary>
    /// Lets only one attack sequence run at a time; Ggo, Fire, ToggleAttack, Escape or a failed hit
    /// check clears it.
    /// </summary>
    private bool isAttacking;

    /// <summary>
    /// Set on the first hit reaction and never cleared here, so React plays at most once per enemy.
    /// </summary>
    private bool reactedOnce;

    /// <summary>
    /// Limits the aggro sound attempt to once per enemy; nothing here resets it.
    /// </summary>
    private bool once;

    public GameObject lastGo;

    public List<GameObject> floaters = new List<GameObject>();

    private void Awake()
    {
        // RPCs and ownership checks below need a room, so outside one the component removes
        // itself; enabled = false stops Update before the end-of-frame Destroy takes effect.
        if (PhotonNetwork.room == null)
        {
            enabled = false;
            Destroy(this);
            return;
        }

        navMeshAgent = GetComponent<NavMeshAgent>();
        // Captured before GetClip("Walk") can overwrite defaultSpeed with a clip speed.
        defaultSpeed = navMeshAgent.speed;
        originalStopDist = navMeshAgent.stoppingDistance;

        if (!animation)
        {
            // Passing true also searches inactive children.
            animation = GetComponentInChildren<Animation>(true);
        }

        // Only the master picks the sound indexes; AllBuffered replays the RPCs to players who
        // join later, so everyone hears the same clips.
        if (PhotonNetwork.isMasterClient)
        {
            int attackSoundIndex = UnityEngine.Random.Range(0, attackSounds.Length);
            int aggroSoundIndex = UnityEngine.Random.Range(0, aggroSounds.Length);
            photonView.RPC("SetAttackSound", PhotonTargets.AllBuffered, attackSoundIndex);
            photonView.RPC("SetAggroSound", PhotonTargets.AllBuffered, aggroSoundIndex);
        }
    }

    [PunRPC]
    void SetAttackSound(int i)
    {
        // An index past this client's array falls back to a local random pick, so this client's
        // sound may then differ from others.
        if (i >= attackSounds.Length)
        {
            attackSound = attackSounds[UnityEngine.Random.Range(0, attackSounds.Length)];
        }
        else
        {
            attackSound = attackSounds[i];
        }
    }

    [PunRPC]
    void SetAggroSound(int i)
    {
        if (i >= aggroSounds.Length)
        {
            aggroSound = aggroSounds[UnityEngine.Random.Range(0, aggroSounds.Length)];
        }
        else
        {
            aggroSound = aggroSounds[i];
        }
    }

    private void Update()
    {
        // Only the master runs the AI logic; every other client just interpolates the streamed
        // state.
        if (PhotonNetwork.isMasterClient)
        {
            // Agent calls such as SetDestination need the agent to be on the NavMesh, so AI is
            // skipped off it or after death.
            if (health <= 0 || !navMeshAgent.isOnNavMesh)
            {
                return;
            }

            switch (state)
            {
                    case AiStates.Idle:
                        OnUpdateIdle();
                        break;

                    case AiStates.Attack:
                        OnUpdateAttack();
                        break;
            }
        }
        else
        {
            if (!realPosition.Equals(new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity)))
            {
                // The lerp factor is Time.deltaTime times the agent speed; at speed 3.5 and 60 fps
                // about 6% of the remaining gap closes each frame, so the error shrinks smoothly
                // instead of snapping.
                transform.position = Vector3.Lerp(transform.position, realPosition, Time.deltaTime*navMeshAgent.speed);
            }
            
            if (!navMeshAgent.enabled)
            {
                navMeshAgent.enabled = true;
            }
        }
    }

    private void OnUpdateIdle()
    {
        // LookRotation cannot use a zero vector, so turning is skipped when the enemy already
        // stands on its steering target.
        if (navMeshAgent.steeringTarget - transform.position != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
            // Clearing the x and z parts drops pitch and roll, so only the heading is kept.
            rotation.x = 0;
            rotation.z = 0;

            // The Slerp factor is angularSpeed*deltaTime divided by the remaining angle, with a
            // minimum divisor of 1. With angularSpeed 120 at 60 fps and 40° to go, t = 2/40, so
            // the body turns 2° and the turn rate stays at about angularSpeed degrees per second.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation,
                navMeshAgent.angularSpeed * Time.deltaTime / Mathf.Max(1f, Vector3.Angle(transform.forward, rotation * Vector3.forward)));
        }
        
        // While the path is still longer than the stopping distance, the run or walk clip plays;
        // on arrival a new random patrol point is chosen.
        if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
        {
            if (run)
            {
                animation.clip = GetClip("Run").animationClip;
                animation.Play();
                navMeshAgent.speed = runSpeed;
            }
            else
            {
                animation.clip = GetClip("Walk").animationClip;
                animation.Play();
                navMeshAgent.speed = defaultSpeed;
            }
        }
        else
        {
            Vector3 point;

            RandomPointOnNavMesh(transform.position, distanceToNextPatrolPoint, out point); //pass in our centre point and radius of area

            navMeshAgent.SetDestination(point);
        }

        // With several players, the spectator manager's list is searched; with one player, the
        // menu's Player is the only candidate.
        if (PhotonNetwork.room.PlayerCount != 1)
        {
            // The first non-null entry seeds closest, and each later entry replaces it only if
            // strictly nearer.
            GameObject closest = null;
            foreach (var player in WaveHumanSpectatorManager.instance.players)
            {
                if (player != null && closest)
                {
                    float distanceClosest = Vector3.Distance(transform.position, closest.transform.position);
                    float distancePlayer = Vector3.Distance(transform.position, player.transform.position);
                    if (distanceClosest > distancePlayer)
                    {
                        closest = player;
                    }
                }
                else if (player != null)
                {
                    closest = player;
                }
            }

            if (closest)
            {
                if (patrols)
                {
                    if (Vector3.Distance(closest.transform.position, transform.position) <= aggroSoundDistance)
                    {
                        objectToAttack = closest;
                    }
                }
                else
                {
                    objectToAttack = closest;
                }
            }
        }
        else
        {
            if (patrols)
            {
                if (RoomMultiplayerMenu.instance.Player)
                {
                    if (Vector3.Distance(RoomMultiplayerMenu.instance.Player.transform.position, transform.position) <= aggroSoundDistance)
                    {
                        objectToAttack = RoomMultiplayerMenu.instance.Player;
                    }
                }
            }
            else
            {
                if (RoomMultiplayerMenu.instance.Player)
                {
                    objectToAttack = RoomMultiplayerMenu.instance.Player;
                }
            }
        }

        // A target set here or earlier is not cleared, so the enemy enters Attack and starts
        // pathing toward it.
        if (objectToAttack)
        {
            state = AiStates.Attack;
            navMeshAgent.SetDestination(objectToAttack.transform.position);
            navMeshAgent.stoppingDistance = originalStopDist;
        }
    }

    private void OnUpdateAttack()
    {
        // Switches to the first listed player closer than the current target, which is not
        // necessarily the nearest. With no target, the entry reached becomes it; a null entry
        // leaves it empty and the loop tries the next.
        if (PhotonNetwork.room.PlayerCount != 1)
        {
            foreach (var player in WaveHumanSpectatorManager.instance.players)
            {
                if (objectToAttack && player)
                {
                    if (Vector3.Distance(transform.position, player.transform.position) <
                        Vector3.Distance(transform.position, objectToAttack.transform.position))
                    {
                        objectToAttack = player;
                        state = AiStates.Attack;
                        navMeshAgent.SetDestination(objectToAttack.transform.position);
                        navMeshAgent.stoppingDistance = originalStopDist;
                        break;
                    }
                }
                else
                {
                    if (!objectToAttack)
                    {
                        objectToAttack = player;
                    }
                }
            }
        }
        
            lastGo = objectToAttack;
        // Reset every frame, so the value of 1 set later by the gun branch shapes only this
        // frame's path, and the next range test uses the original distance.
        navMeshAgent.stoppingDistance = originalStopDist;

        if (navMeshAgent.steeringTarget - transform.position != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
            rotation.x = 0;
            rotation.z = 0;

            transform.rotation = Quaternion.Slerp(transform.rotation, rotation,
                navMeshAgent.angularSpeed * Time.deltaTime / Mathf.Max(1f, Vector3.Angle(transform.forward, rotation * Vector3.forward)));
        }

        // Losing the target sends the enemy back to Idle, after it has finished turning for this
        // frame.
        if (!objectToAttack)
        {
            state = AiStates.Idle;
            return;
        }
        
        // Outside the stopping distance the enemy chases; inside it, it attacks.
        if (Vector3.Distance(transform.position, objectToAttack.transform.position) > navMeshAgent.stoppingDistance)
        {
            navMeshAgent.SetDestination(objectToAttack.transform.position);
            navMeshAgent.isStopped = false;

            if (run && Vector3.Distance(transform.position, objectToAttack.transform.position) > distanceToWalk)
            {
                animation.clip = GetClip("Run").animationClip;
                animation.Play();
                navMeshAgent.speed = runSpeed;
            }
            else
            {
                animation.clip = GetClip("Walk").animationClip;
                animation.Play();
                navMeshAgent.speed = defaultSpeed;
            }

            // Before playing the aggro sound, every AudioSource in the scene is scanned. If one
            // nearby already plays the same clip, the sound is skipped so nearby enemies sharing
            // it do not stack.
            if (!once && Vector3.Distance(transform.position, objectToAttack.transform.position) < aggroSoundDistance)
            {
                once = true;
                var alreadyPlayAggroSound = false;

                foreach (AudioSource audios in FindObjectsOfType<AudioSource>())
                {
                    if (audios.clip == aggroSound &&
                        Vector3.Distance(audios.gameObject.transform.position, transform.position) < aggroSoundDistance)
                    {
                        alreadyPlayAggroSound = true;
                    }
                }

                if (!alreadyPlayAggroSound)
                {
                    photonView.RPC("PlaySound", PhotonTargets.AllBuffered, "Aggro");
                }
            }
        }
        else
        {
            if (!usesGuns)
            {
                // Inside melee range this runs every frame; the isAttacking check inside DoAttack
                // makes the extra starts exit at once.
                navMeshAgent.isStopped = true;

                StartCoroutine(DoAttack());
            }
            else
            {
                if (!once && Vector3.Distance(transform.position, objectToAttack.transform.position) < aggroSoundDistance)
                {
                    once = true;
                    var alreadyPlayAggroSound = false;

                    foreach (AudioSource audios in FindObjectsOfType<AudioSource>())
                    {
                        if (audios.clip == aggroSound &&
                            Vector3.Distance(audios.gameObject.transform.position, transform.position) <
                            aggroSoundDistance)
                        {
                            alreadyPlayAggroSound = true;
                        }
                    }

                    if (!alreadyPlayAggroSound)
                    {
                        photonView.RPC("PlaySound", PhotonTargets.AllBuffered, "Aggro");
                    }
                }

                if (objectToAttack == null)
                    return;

                var currentGun = gameObject.transform.GetComponentInChildren<WeaponSync>();
                Vector3 finalPos = objectToAttack.transform.position;
                // Aims at half the target's CharacterController height above its pivot; a height
                // of 2 aims 1 unit up. The target must have a CharacterController.
                finalPos += new Vector3(0, objectToAttack.GetComponent<CharacterController>().height / 2, 0);
                Vector3 dirWithHeight = finalPos - currentGun.firePoint.position;
                RaycastHit hit;

                // The first ray goes from the muzzle toward the aim point, with a length of
                // stoppingDistance + 1. The line counts as clear only if the object hit has a
                // PlayerDamage on its root.
                Physics.Raycast(currentGun.firePoint.position, dirWithHeight, out hit, navMeshAgent.stoppingDistance + 1f);
                Debug.DrawLine(currentGun.firePoint.position,
                    currentGun.firePoint.position + dirWithHeight * (navMeshAgent.stoppingDistance + 1),
                    Color.green);

                // The target must also be within 90° of the enemy's forward, that is, in front of
                // it.
                if (Vector3.Angle(transform.forward, objectToAttack.transform.position - transform.position) <= 90 && hit.transform &&
                    hit.transform.root.GetComponent<PlayerDamage>())
                {
                    navMeshAgent.isStopped = true;

                    if (usesGuns)
                    {
                        // After facing the target and pointing the muzzle, a second ray along the
                        // muzzle's forward confirms the real firing line.
                        transform.LookAt(objectToAttack.transform.position);
                        currentGun.firePoint.LookAt(finalPos);
                    }

                    currentGun = gameObject.transform.GetComponentInChildren<WeaponSync>();
                    Physics.Raycast(currentGun.firePoint.transform.position,
                        currentGun.firePoint.transform.forward, out hit,
                        navMeshAgent.stoppingDistance + 1f);
                    Debug.DrawLine(currentGun.firePoint.transform.position,
                        currentGun.firePoint.transform.position +
                        currentGun.firePoint.transform.forward * (navMeshAgent.stoppingDistance + 1),
                        Color.red);

                    if (hit.transform &&
                        hit.transform.root.GetComponent<PlayerDamage>())
                    {
                        if (!isAttacking)
                        {
                            isAttacking = true;
                            // Sent to All so every client plays the burst; each Ggo clears its own
                            // client's isAttacking when it finishes.
                            photonView.RPC("GGO", PhotonTargets.All);
                        }

                        navMeshAgent.stoppingDistance = originalStopDist;
                    }
                    else
                    {
                        // If the muzzle line is blocked, the stopping distance shrinks to 1 so the
                        // agent walks in closer for a clear shot.
                        navMeshAgent.stoppingDistance = 1f;
                        navMeshAgent.SetDestination(objectToAttack.transform.position);
                        navMeshAgent.isStopped = false;
                    }
                }
                else
                {
                    // If the target is behind the enemy or the first ray missed, the enemy keeps
                    // approaching with the run or walk rule used in the chase.
                    navMeshAgent.stoppingDistance = 1f;
                    navMeshAgent.SetDestination(objectToAttack.transform.position);
                    navMeshAgent.isStopped = false;

                    if (run && Vector3.Distance(transform.position, objectToAttack.transform.position) >
                        distanceToWalk)
                    {
                        animation.clip = GetClip("Run").animationClip;
                        animation.Play();
                        navMeshAgent.speed = runSpeed;
                    }
                    else
                    {
                        animation.clip = GetClip("Walk").animationClip;
                        animation.Play();
                        navMeshAgent.speed = defaultSpeed;
                    }
                }
            }

            // After each in-range step the target is rechecked: the first closer listed player
            // wins, then the menu's Player takes over if it is nearer still.
            if (PhotonNetwork.room.PlayerCount != 1)
            {
                foreach (var player in WaveHumanSpectatorManager.instance.players)
                {
                    if (player != null)
                    {
                        if (Vector3.Distance(transform.position, player.transform.position) <
                            Vector3.Distance(transform.position, objectToAttack.transform.position))
                        {
                            objectToAttack = player;
                            break;
                        }
                    }
                }

                if (!objectToAttack)
                {
                    if (RoomMultiplayerMenu.instance.Player)
                    {
                        objectToAttack = RoomMultiplayerMenu.instance.Player;
                    }
                }
                else
                {
                    if (RoomMultiplayerMenu.instance.Player)
                    {
                        if (Vector3.Distance(transform.position, objectToAttack.transform.position) >
                            Vector3.Distance(transform.position,
                                RoomMultiplayerMenu.instance.Player.transform.position))
                        {
                            objectToAttack = RoomMultiplayerMenu.instance.Player;
                        }
                    }
                }
            }
            else
            {
                // With a single player in the room, the target is always the menu's Player when
                // one exists.
                if (RoomMultiplayerMenu.instance.Player)
                {
                    objectToAttack = RoomMultiplayerMenu.instance.Player;
                }
            }
        }
    }

    [PunRPC]
    public void GGO()
    {
        // Ggo is started without an argument, so it finds the WeaponSync under this object's root.
        StartCoroutine(Ggo());
    }

    /// <summary>
    /// Plays the attack clip, waits for the wind-up, fires bulletsPerSpree shots 0.1 s apart, then
    /// waits for the reload clip plus 2 s. With 3 shots and a 1.5 s reload at speed 1, that is 0.3
    /// + 1.5 + 2 s after the wind-up.
    /// </summary>
    IEnumerator Ggo(WeaponSync ws = null)
    {
        if (ws == null)
        {
            ws = transform.root.GetComponentInChildren<WeaponSync>();
        }

        // GetClip("Attack") runs before the wait, so secondsToDoAttack matches the clip just
        // chosen.
        animation.clip = GetClip("Attack").animationClip;
        animation.Play();

        yield return new WaitForSeconds(secondsToDoAttack);

        for (int i = 0; i < bulletsPerSpree; i++)
        {
            ws.Fire(true);
            yield return new WaitForSeconds(0.1f);
        }
        animation.clip = GetClip("Reload").animationClip;
        animation.Play();
        // Clip length divided by speed gives the real playback time; a 2 s clip at speed 2 waits 1
        // s.
        yield return new WaitForSeconds(GetClip("Reload").animationClip.length/GetClip("Reload").speed);
        yield return new WaitForSeconds(2f);
        isAttacking = false;
    }

    /// <summary>
    /// Number of shots in each burst, used by both Ggo and Fire.
    /// </summary>
    public int bulletsPerSpree = 3;
    IEnumerator DoAttack()
    {
        if (!objectToAttack)
        {
            yield break;
        }
        
        if (!isAttacking)
        {
            isAttacking = true;

            if (usesGuns)
            {
                Debug.Log("why");
                Fire();
            }
            else
            {
                animation.clip = GetClip("Attack").animationClip;
                animation.Play();
                // Both run alongside the wind-up: ToggleAttack clears isAttacking after the clip
                // ends, and Escape clears it early if the target leaves range.
                StartCoroutine(ToggleAttack());
                StartCoroutine(Escape());

                yield return new WaitForSeconds(secondsToDoAttack);

                if (navMeshAgent.isOnNavMesh)
                {
                    // Damage lands only if the attack is still live after the wind-up: the state
                    // is still Attack, the target is in range, and Escape has not cancelled it.
                    if (state == AiStates.Attack && objectToAttack &&
                        Vector3.Distance(transform.position, objectToAttack.transform.position) <=
                        navMeshAgent.stoppingDistance && isAttacking)
                    {
                        photonView.RPC("PlaySound", PhotonTargets.All, "Attack");

                        if (objectToAttack && Vector3.Distance(transform.position, objectToAttack.transform.position) <= navMeshAgent.stoppingDistance)
                        {
                            if (objectToAttack.GetComponent<PlayerDamage>())
                            {
                                if (objectToAttack.GetComponent<PlayerDamage>().currentHp >= 0)
                                {
                                    objectToAttack.GetComponent<PlayerDamage>().ICEDoDamage(UnityEngine.Random.Range(MinDamage, MaxDamage));                        
                                }
                            }
                        }
                    }
                    else
                    {
                        // A cancelled wind-up clears the flag so a new attack can start on the
                        // next frame.
                        isAttacking = false;
                    }
                }
            } 
        }
    }

    [PunRPC]
    IEnumerator Fire(WeaponSync ws = null)
    {
        if (ws == null)
        {
            ws = transform.gameObject.transform.GetComponentInChildren<WeaponSync>();
        }
        
        for (int i = 0; i < bulletsPerSpree; i++)
        {
            ws.Fire(false);
            yield return new WaitForSeconds(0.1f);
        }
        
        animation.clip = GetClip("Reload").animationClip;
        animation.Play();
        yield return new WaitForSeconds(GetClip("Reload").animationClip.length/GetClip("Reload").speed);
        yield return new WaitForSeconds(2f);
        isAttacking = false;
    }

    IEnumerator Escape()
    {
        // Checks the target 30 times across the wind-up; with secs = 0.6 that is every 0.02 s. If
        // secs is 0, the loop body never runs.
        var secs = secondsToDoAttack;
        
        for (float i = 0f; i < secs; i += secs/30f)
        {
            yield return new WaitForSeconds(secs/30f);

            if (navMeshAgent.isOnNavMesh)
            {
                if (state != AiStates.Attack || !objectToAttack ||
                    !(Vector3.Distance(transform.position, objectToAttack.transform.position) <= navMeshAgent.stoppingDistance))
                {
                    isAttacking = false;
                }
            }
        }
    }

    IEnumerator ToggleAttack()
    {
        // Uses the clip from the latest GetClip("Attack"), plus 0.1 s, before allowing another
        // attack.
        yield return new WaitForSeconds(attackClip.animationClip.length + 0.1f);
        isAttacking = false;
    }

    /// <summary>
    /// The owner writes position, rotation and clip name; readers must take them in the same order.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (!animation)
        {
            animation = GetComponentInChildren<Animation>(true);
        }
        
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(animation.clip.name);
        }
        else
        {
            // The first packet snaps the enemy into place; later ones only move the lerp target
            // that Update follows.
            if (realPosition.Equals(new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity)))
            {
                transform.position = (Vector3) stream.ReceiveNext();
                realPosition = transform.position;
            }
            else
            {
                realPosition = (Vector3) stream.ReceiveNext();
            }

            transform.rotation = (Quaternion) stream.ReceiveNext();
            
            var clipName = stream.ReceiveNext().ToString();
            if (!string.IsNullOrEmpty(clipName))
            {
                // Animation.GetClip looks the name up in the receiver's own Animation component,
                // so every streamed clip must be registered there.
                animation.clip = animation.GetClip(clipName);
                animation.Play();
            }
        }
    }

    /// <summary>
    /// "Attack" picks a new clip on every call and updates secondsToDoAttack. "Walk" picks once and
    /// sets defaultSpeed. Any other id is matched by name in clips and throws
    /// IndexOutOfRangeException if absent, so "Run", "Reload" and "React" must be listed.
    /// </summary>
    private Clip GetClip(string id)
    {
        if (id == "Attack")
        {
            attackClip = attackClips[UnityEngine.Random.Range(0, attackClips.Length)];
            
            secondsToDoAttack = attackClip.secondsToDoAttack;
            return attackClip;
        }
        if (id == "Walk")
        {
            if (walkClip == null)
            {
                walkClip = walkClips[UnityEngine.Random.Range(0, walkClips.Length)];
                defaultSpeed = walkClip.walkSpeed;
            }
            return walkClip;
        }
        else
        {
            foreach (Clip clip in clips)
            {
                if (clip.name == id)
                {
                    return clip;
                }
            }

            throw new IndexOutOfRangeException();
        }
    }

    public float soundVolume;
    /// <summary>
    /// Serves as both the aggro radius for patrolling enemies and the range of the aggro sound
    /// checks.
    /// </summary>
    public float aggroSoundDistance;
    public AudioClip hitReactSound;

    public AudioClip[] attackSounds;
    private AudioClip attackSound;

    public AudioClip[] aggroSounds;
    private AudioClip aggroSound;

    [PunRPC]
    private void PlaySound(string sound)
    {
        switch (sound)
        {
            case "Attack":
                if (attackSound != null)
                {
                    Audio.instance.PlaySound(attackSound, soundVolume, transform.position);
                }
                break;
            case "React":
                if (hitReactSound != null)
                {
                    Audio.instance.PlaySound(hitReactSound, soundVolume, transform.position);
                }
                break;
            case "Aggro":
                if (aggroSound != null)
                {
                    Audio.instance.PlaySound(aggroSound, soundVolume, transform.position);
                }
                break;
        }
    }

    public void DamageAI(float damage, PhotonPlayer player)
    {
        // AllBuffered makes every client, including later joiners, apply the hit; the hit marker
        // shows only on the calling client.
        GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.AllBuffered, damage, player);
        RoomMultiplayerMenu.instance.HitMarker.gameObject.SetActive(true);
    }

    [PunRPC]
    private void ApplyDamage(float dmg, PhotonPlayer player)
    {
        // Hits on an enemy that is already dead are ignored.
        if (health > 0)
        {
            // Only the owner plays the reaction, and only for hits that leave health above zero.
            if (photonView.isMine)
            {
                if (health - dmg > 0)
                {
                    StartCoroutine(React());
                }
            }
            
            if (health > 0)
            {
                // A hit is lethal when it brings health to zero or below: health 20 with dmg 20 or
                // 25 takes this branch.
                if (health - dmg <= 0)
                {
                    health = health - dmg;

                    Hashtable deathType = new Hashtable();
                    deathType.Add("BotKills", 0);

                    // Only the owner removes the enemy and spawns the ragdoll, since both are
                    // networked object operations.
                    if (photonView.isMine)
                    {
                        // Modes other than "Wave Survival" notify the spectator manager, drop the
                        // enemy from an alive list and respawn; "Wave Survival" tells
                        // m_WaveManager instead.
                        if (RoomMultiplayerMenu.instance.gameMode != "Wave Survival")
                        {
                            WaveZombieSpectatorManager.instance.ZombieDied(transform.root.gameObject);

                            if (MultiplayerWaveManager.instance != null)
                            {
                                MultiplayerWaveManager.instance.aiAlive.Remove(gameObject);
                            }
                            else
                            {
                                RoomMultiplayerMenu.instance.aiAlive.Remove(gameObject);
                            }

                            RoomMultiplayerMenu.instance.RespawnAI(0f);
                        }
                        else
                        {
                            m_WaveManager.instance.RemoveAI();
                        }

                        // The texture index is read before the object is destroyed so the ragdoll
                        // can be given the same look.
                        var currentTexture = 0;
                        
                        if (gameObject.GetComponent<randomTexture>())
                        {
                            currentTexture = gameObject.GetComponent<randomTexture>().activeTexture;
                        }

                        PhotonNetwork.Destroy(gameObject);

                        GameObject go = PhotonNetwork.Instantiate(ragdoll.name, transform.position,
                            transform.rotation, 0);

                        if (go.GetComponent<randomTexture>())
                        {
                            // Buffered so players joining later see the ragdoll with the matching
                            // texture.
                            Extensions.GetPhotonView(go)
                                .RPC("applyNewTexture", PhotonTargets.AllBuffered, currentTexture);
                        }
                    }

                    // Runs on every client, but only the killer's client changes the score.
                    ApplyNetworkScore(player);
                }
                else
                {
                    health = health - dmg;
                }
            }
        }
    }

    private void ApplyNetworkScore(PhotonPlayer player)
    {
        // Compares the shooter passed in the RPC with the local player, so only one client writes
        // the score.
        if (PhotonNetwork.player == player)
        {
            var tempScoreApply = 0;

            // Reads the team's current room score, adds one and writes it back; each of the three
            // team checks is independent.
            if ((string)PhotonNetwork.player.CustomProperties["TeamName"] ==
                RoomMultiplayerMenu.instance.team_1.teamName)
            {
                tempScoreApply = (int) PhotonNetwork.room.CustomProperties["Team1Score"];
                tempScoreApply += 1;
                Hashtable gameScore = new Hashtable();
                gameScore.Add("Team1Score", tempScoreApply);
                PhotonNetwork.room.SetCustomProperties(gameScore, null, false);
            }

            if ((string) PhotonNetwork.player.CustomProperties["TeamName"] ==
                RoomMultiplayerMenu.instance.team_2.teamName)
            {
                tempScoreApply = (int) PhotonNetwork.room.CustomProperties["Team2Score"];
                tempScoreApply += 1;
                Hashtable gameScore = new Hashtable();
                gameScore.Add("Team2Score", tempScoreApply);
                PhotonNetwork.room.SetCustomProperties(gameScore, null, false);
            }

            if ((string) PhotonNetwork.player.CustomProperties["TeamName"] ==
                RoomMultiplayerMenu.instance.team_3.teamName)
            {
                tempScoreApply = (int) PhotonNetwork.room.CustomProperties["Team3Score"];
                tempScoreApply += 1;
                Hashtable gameScore = new Hashtable();
                gameScore.Add("Team3Score", tempScoreApply);
                PhotonNetwork.room.SetCustomProperties(gameScore, null, false);
            }
        }
    }

    /// <summary>
    /// Runs at most once per enemy. Setting the state to nul pauses the AI, then the enemy stops,
    /// faces its target, plays the react clip and sound, and returns to Idle after the clip's real
    /// playback time.
    /// </summary>
    private IEnumerator React()
    {
        if (!reactedOnce)
        {
            reactedOnce = true;
            state = AiStates.nul;
            animation.Stop();
            navMeshAgent.isStopped = true;

            animation.clip = GetClip("React").animationClip;
            animation.Play();

            if (objectToAttack)
            {
                transform.LookAt(objectToAttack.transform);
            }

            // Sent unbuffered, so only players already in the room hear it.
            photonView.RPC("PlaySound", PhotonTargets.All, "React");

            yield return new WaitForSeconds(GetClip("React").animationClip.length / GetClip("React").speed);

            state = AiStates.Idle;
        }

        yield break;
    }

    public static void RandomPointOnNavMesh(Vector3 center, float range, out Vector3 result)
    {
        NavMeshHit hit;
        // The random unit vector is flattened by zeroing y and normalized again, then scaled by
        // range. Direction (0.6, 0, 0.8) with range 10 gives center + (6, 0, 8), which is then
        // snapped to the NavMesh within 1 unit. A straight-up sample flattens to zero, so the
        // center itself is sampled.
        NavMesh.SamplePosition(center + Vector3.Scale(UnityEngine.Random.onUnitSphere, new Vector3(1, 0, 1)).normalized*range, out hit, 1f, NavMesh.AllAreas);
        result = hit.position;
    }
}
