/*
 * Outside a networked room, drives an enemy through a NavMeshAgent. Each frame Update runs either
 * Idle, which wanders to random nav mesh points and switches to Attack once the player is in range
 * and in line of sight, or Attack, which chases the target and starts a melee or gun attack inside
 * stopping distance. The isAttacking flag is shared by DoAttack, Fire, ToggleAttack and Escape so
 * that one attack runs at a time. ApplyDamage can start an attack from any state, pauses the AI
 * for a React clip, and replaces the enemy with a ragdoll when health runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class AI : MonoBehaviour
{

    //configuration.
    public enum States
    {
        Idle,
        Attack,
        nul
    }

    public List<GameObject> floaters = new List<GameObject>();
    public int HeadshotReward = 130;
    public int KillReward = 100;
    /// <summary>
    /// Start clears patrol in the SpTime and SpWave modes. patrol also decides where the aggro
    /// sound plays: in OnStartAttack when true, or once within 10 units of the target in
    /// OnUpdateAttack when false.
    /// </summary>
    public bool isBoss, patrol = true;
    public float soundVolume;
    public bool usesGuns;
    /// <summary>
    /// Shots per Fire spree, 0.1 s apart, so 3 shots take about 0.3 s before the reload.
    /// </summary>
    public int bulletsPerSpree = 3;
    public bool run;
    /// <summary>
    /// In Attack the enemy runs only while run is set and more than this distance remains. With a
    /// value of 10, it runs with 15 units left and walks with 8.
    /// </summary>
    public float distanceToWalk = 10f;
    /// <summary>
    /// Set only by GetClip("Attack"), so it holds the delay of the attack clip drawn most recently;
    /// DoAttack and Escape read it after CrossFade("Attack").
    /// </summary>
    private float secondsToDoAttack;

    public GameObject ragdoll;

    public int health, damage;

    Animation animation;
    public Clip[] clips;
    /// <summary>
    /// AggroRadius bounds the distance check that comes before the line-of-sight test in
    /// OnUpdateIdle; distanceToNextPatrolPoint is the radius for new wander points.
    /// </summary>
    public int AggroRadius, distanceToNextPatrolPoint;

    public AudioClip[] aggroSounds;
    private AudioClip aggroSound;
    public AudioClip[] attackSounds;
    private AudioClip attackSound;


    NavMeshAgent navMeshAgent;

    public States state;

    /// <summary>
    /// True from the start of an attack until ToggleAttack, Escape, Fire or an out-of-range melee
    /// check clears it. While it is true, new DoAttack calls do nothing.
    /// </summary>
    bool isAttacking = false;

    public GameObject objectToAttack;

    private void Awake()
    {
        // Inside a networked room the component removes itself and skips the lookups below.
        if (PhotonNetwork.room != null)
        {
            Destroy(this);
            return;
        }

        navMeshAgent = GetComponentInChildren<NavMeshAgent>();
        animation = GetComponentInChildren<Animation>();
        // Each enemy keeps one aggro sound and one attack sound for its lifetime. Random.Range
        // with ints excludes the upper bound, so the index stays in range, but each array needs at
        // least one element.
        aggroSound = aggroSounds[Random.Range(0, aggroSounds.Length)];
        attackSound = attackSounds[UnityEngine.Random.Range(0, attackSounds.Length)];
        // Kept so the aggro paths in OnUpdateIdle and ApplyDamage can set stoppingDistance back to
        // the agent's configured value.
        originalStopDist = navMeshAgent.stoppingDistance;
    }

    private void Start()
    {
        if (ConnectMenu.instance)
        {
            if (ConnectMenu.instance.gameMode == "SpTime" || ConnectMenu.instance.gameMode == "SpWave")
            {
                patrol = false;
            }

            if (!patrol)
            {
                // A non-patrolling enemy gets a radius so large that line of sight alone decides
                // aggro.
                AggroRadius = 99999;
            }
        }
        else
        {
            patrol = true; //if nothing is found (e.g. in main menu, patrol should be on.
        }
    }
    void Update()
    {
        // A dead enemy stops thinking while its death coroutine swaps it for a ragdoll.
        if (health <= 0) return;
        if (RoomMultiplayerMenu.instance)
        {
            // While the multiplayer menu exists, the player reference is refreshed until it has a
            // CharacterController. The frame ends early each time, so the aggro code does not run
            // without a player.
            if (!player || (player && !player.GetComponent<CharacterController>()))
            {
                GameObject p = GameObject.FindGameObjectWithTag("Player");
                if (p) player = p.transform.root.gameObject; //update player
                return;
            }
        }
        

        // remainingDistance is not usable while a path is still being computed or while the agent
        // is off the mesh, so both cases skip the frame.
        if (navMeshAgent.pathPending || !navMeshAgent.isOnNavMesh)
        {
            return; //not yet at new target or invalid target.
        }

        switch (state)
        {
            case States.Idle:
                OnUpdateIdle();
                break;
            case States.Attack:
                OnUpdateAttack();
                break;
        }
    }

    void OnUpdateIdle()
    {
        //Face target
        if (navMeshAgent.steeringTarget - transform.position != Vector3.zero)
        {
            Quaternion rot = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
            rot.x = 0;
            rot.z = 0; //only Y
            // The Slerp fraction is this frame's turn (angularSpeed degrees a second) over the angle
            // left (at least 1 degree), so the enemy turns at the agent's angular speed.
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, navMeshAgent.angularSpeed * Time.deltaTime / Mathf.Max(1f, Vector3.Angle(transform.forward, rot * Vector3.forward)));
        }

        //Locomotion
        if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
        {
            if (run)
            {
                // CrossFade must come first, because it is what draws and caches runClip or
                // walkClip, which the next line reads.
                CrossFade("Run");
                navMeshAgent.speed = runClip.walkSpeed;
            }
            else
            {
                CrossFade("Walk");
                navMeshAgent.speed = walkClip.walkSpeed;
            }
        }
        else
        {
            Vector3 randomPoint;
            RandomPointOnNavMesh(transform.position, distanceToNextPatrolPoint, out randomPoint);
            navMeshAgent.SetDestination(randomPoint);
        }
        //
        //Aggro
        if (RoomMultiplayerMenu.instance)
        {
            // Aggro needs Deathmatch mode, the player within AggroRadius, and a Player-tagged
            // first collider on the line to the player, so a wall in between blocks it.
            if (RoomMultiplayerMenu.instance.mode == MenuMode.Deathmatch && Vector3.Distance(player.transform.position, transform.position) <= AggroRadius)
            {
                RaycastHit hit;
                Physics.Linecast(transform.position, player.transform.position, out hit);
                if (hit.collider)
                {
                    if (hit.collider.gameObject.CompareTag("Player"))
                    {
                        state = States.Attack;
                        objectToAttack = player;
                        OnStartAttack();
                        navMeshAgent.stoppingDistance = originalStopDist;
                    }
                }
            }
        }
    }
    float originalStopDist;

    /// <summary>
    /// Called on aggro from OnUpdateIdle and ApplyDamage. It aims the agent at the target's current
    /// position and restarts the agent.
    /// </summary>
    public void OnStartAttack()
    {
        navMeshAgent.SetDestination(objectToAttack.transform.position);
        navMeshAgent.isStopped = false;
        // A patrolling enemy announces aggro here, unless an AudioSource holding the same aggro
        // clip is already within 10 units, which stops a group from stacking the sound.
        if (patrol)
        {
            bool playSound = false;
            foreach (AudioSource source in FindObjectsOfType<AudioSource>())
            {
                if (source.clip == aggroSound)
                {
                    if ((source.gameObject.transform.position - transform.position).magnitude < 10f)
                    {
                        playSound = true;
                    }
                }
            }

            if (!playSound) Audio.instance.PlaySound(aggroSound, soundVolume, transform.position);
        }
    }

    void OnUpdateAttack()
    {
        //Face target
        Quaternion rot = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
        rot.x = 0;
        rot.z = 0; //only Y
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, navMeshAgent.angularSpeed * Time.deltaTime / Mathf.Max(1f, Vector3.Angle(transform.forward, rot * Vector3.forward)));

        // The target was destroyed, so the enemy falls back to Idle.
        if (!objectToAttack)
        {
            state = States.Idle;
            return;
        }

        // In Deathmatch only Player-tagged targets are chased; any other target is dropped.
        if (RoomMultiplayerMenu.instance.mode == MenuMode.Deathmatch && !objectToAttack.CompareTag("Player"))
        {
            objectToAttack = null;
            state = States.Idle;
            return;
        }

        // The destination is refreshed whenever the target is not exactly at the agent's position,
        // which in practice is every frame.
        if (objectToAttack.transform.position != navMeshAgent.transform.position)
        {
            // A non-patrolling enemy plays its aggro sound once per lifetime, when under 10 units
            // of path remain; once is never reset.
            if (!patrol && navMeshAgent.remainingDistance <= 10f && !once)
            {
                once = true;
                bool playSound = false;
                foreach (AudioSource source in FindObjectsOfType<AudioSource>())
                {
                    if (source.clip == aggroSound)
                    {
                        if ((source.gameObject.transform.position - transform.position).magnitude < 10f)
                        {
                            playSound = true;
                        }
                    }
                }
                if (!playSound) Audio.instance.PlaySound(aggroSound, soundVolume, transform.position);
            }
            navMeshAgent.SetDestination(objectToAttack.transform.position);
            navMeshAgent.isStopped = false;
        }
        
        // The SetDestination call above can leave a path pending, so remainingDistance is read
        // only once the path is ready.
        if (!navMeshAgent.pathPending)
        {
            if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
            {
                navMeshAgent.isStopped = false;
                if (navMeshAgent.remainingDistance > distanceToWalk && run)
                {
                    CrossFade("Run");
                    navMeshAgent.speed = runClip.walkSpeed;
                }
                else
                {
                    CrossFade("Walk");
                    navMeshAgent.speed = walkClip.walkSpeed;
                }
            }
            else
            {
                // attack
                if (!usesGuns)
                {
                    // Melee stops the agent and starts DoAttack on every frame in range; the
                    // isAttacking guard inside DoAttack lets only one attack through at a time.
                    navMeshAgent.isStopped = true;
                    StartCoroutine(DoAttack());
                }
                else
                {
                    // A gun enemy fires only if a ray from the weapon's fire point first hits
                    // something whose root is tagged Player. The ray reaches stoppingDistance plus
                    // 1 units, so 9 for a stopping distance of 8.
                    transform.LookAt(objectToAttack.transform.position);
                    var ws = gameObject.transform.GetComponentInChildren<WeaponSync>();
                    RaycastHit hit;
                    Physics.Raycast(ws.firePoint.transform.position, ws.firePoint.transform.forward, out hit, navMeshAgent.stoppingDistance + 1);
                    if (hit.transform)
                    {
                        if (hit.transform.root.gameObject.CompareTag("Player"))
                        {
                            navMeshAgent.isStopped = true;
                            StartCoroutine(DoAttack());
                        }
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Gun attacks fire a spree then reload; melee plays the clip, waits secondsToDoAttack, and
    /// plays the hit sound and deals its damage only if still in range.
    /// </summary>
    IEnumerator DoAttack()
    {
        // A missing target ends the coroutine before any state changes.
        if (!objectToAttack) yield break;
        if (!isAttacking)
        {
            isAttacking = true;
            if (usesGuns)
            {
                CrossFade("Attack");
                StartCoroutine(Fire());
            }
            else
            {

                // CrossFade must run before Escape and the wait below, since drawing the attack
                // clip is what sets secondsToDoAttack.
                CrossFade("Attack");
                StartCoroutine(ToggleAttack());
                StartCoroutine(Escape());

                //let some time pass before the attack sound.
                yield return new WaitForSeconds(secondsToDoAttack);

                if (!navMeshAgent.isOnNavMesh)
                    yield break;

                // Damage lands only if the enemy is still attacking and within stopping distance
                // when the delay ends; Escape may already have cleared isAttacking by then.
                if (state == States.Attack && navMeshAgent.remainingDistance < navMeshAgent.stoppingDistance)
                {
                    if (isAttacking)
                    {
                        Audio.instance.PlaySound(attackSound, soundVolume, transform.position);
                        if (objectToAttack && objectToAttack.GetComponent<PlayerDamage>())
                            objectToAttack.GetComponent<PlayerDamage>().ICEDoDamage(damage);
                    }
                }
                else
                { //in case of let down.
                    isAttacking = false;
                }
            }

            


        }
    }

    

    /// <summary>
    /// Fires bulletsPerSpree shots, then plays Reload and holds isAttacking for the reload clip's
    /// length divided by its speed, plus 2 s. With 3 shots and a 1.5 s reload at speed 1, a spree
    /// lasts about 3.8 s.
    /// </summary>
    IEnumerator Fire()
    {
        var ws = gameObject.transform.GetComponentInChildren<WeaponSync>();
        for (int i = 0; i < bulletsPerSpree; i++)
        {
            ws.Fire(false);
            yield return new WaitForSeconds(.1f);
        }
        CrossFade("Reload");
        yield return new WaitForSeconds(GetClip("Reload").animationClip.length / GetClip("Reload").speed);
        yield return new WaitForSeconds(2f);
        isAttacking = false;
    }

    /// <summary>
    /// Checks range 30 times over secondsToDoAttack and cancels the attack once the target leaves
    /// stopping distance or the state changes. With 0.6 s it checks every 0.02 s; with 0 the loop
    /// never runs.
    /// </summary>
    IEnumerator Escape()
    {
        for (float secs = secondsToDoAttack, i = 0; i < secs; i = i + secs / 30)
        {
            yield return new WaitForSeconds(secs / 30);
            if (navMeshAgent.isOnNavMesh)
            {
                if (!(state == States.Attack && navMeshAgent.remainingDistance < navMeshAgent.stoppingDistance))
                { //in case of let down.

                    isAttacking = false;
                }
            }
        }

    }

    /// <summary>
    /// Clears isAttacking 0.1 s after the raw length of the last drawn attack clip, which lets the
    /// next melee attack start.
    /// </summary>
    IEnumerator ToggleAttack()
    {
        yield return new WaitForSeconds(attackClip.animationClip.length + 0.1f);
        isAttacking = false;
    }

    /// <summary>
    /// If onUnitSphere comes out straight up or down, the flattened vector is zero and the sample
    /// is taken at the center itself.
    /// </summary>
    public static void RandomPointOnNavMesh(Vector3 center, float range, out Vector3 result)
    {
        NavMeshHit hit;
        // Samples within 1 unit of a random point on a level circle of the given radius; if nothing
        // is found the result is the hit's default position.
        NavMesh.SamplePosition(center + Vector3.Scale(Random.onUnitSphere, new Vector3(1, 0, 1)).normalized * range, out hit, 1, -1);
        result = hit.position;
    }

    /// <summary>
    /// Walk and Run are cached after their first draw. Any other id, such as React or Reload, is
    /// found by name in clips, and an unknown id is logged and throws IndexOutOfRangeException.
    /// </summary>
    Clip GetClip(string id)
    {
        if (id == "Attack")
        {
            // A new attack clip is drawn on every call and kept for ToggleAttack, while walk and
            // run clips are chosen once and then reused.
            attackClip = attackClips[UnityEngine.Random.Range(0, attackClips.Length)];
            secondsToDoAttack = attackClip.secondsToDoAttack;
            return attackClip;
        }
        else if (id == "Walk")
        {
            if (walkClip == null)
                walkClip = walkClips[Random.Range(0, walkClips.Length)];
            return walkClip;
        }
        else if (id == "Run")
        {
            if (runClip == null)
                runClip = runClips[Random.Range(0, runClips.Length)];
            return runClip;
        }

        foreach (Clip clip in clips)
        {
            if (clip.name == id)
                return clip;
        }

        Debug.Log(id);
        throw new IndexOutOfRangeException();
    }

    /// <summary>
    /// Null until the first GetClip("Walk") or GetClip("Run") call.
    /// </summary>
    WalkClip walkClip;
    WalkClip runClip;
    AttackClip attackClip;
    void CrossFade(string clipName)
    {
        // One GetClip call, since each GetClip("Attack") redraws the clip.
        Clip clip = GetClip(clipName);
        // The Animation component must hold a state named after the clip; its wrapMode and speed
        // are set before the fade.
        animation[clip.animationClip.name].wrapMode = clip.wrapMode;
        animation[clip.animationClip.name].speed = clip.speed;
        animation.CrossFade(clip.animationClip.name);
    }

    public AudioClip hitReactSound;

    /// <summary>
    /// Any hit on an enemy without a target makes it attack the root of AmmoDisplay.instance, even
    /// before the health check.
    /// </summary>
    public void ApplyDamage(int dmg)
    {
        if (!objectToAttack)
        {
            objectToAttack = AmmoDisplay.instance.transform.root.gameObject;
            state = States.Attack;
            OnStartAttack();
            navMeshAgent.stoppingDistance = originalStopDist;
        }
        if (health <= 0) return;
        // With health 100, a 30 hit leaves 70 and plays React, while a 120 hit leaves -20 and
        // starts the death coroutine.
        health -= dmg;
        if (health <= 0)
        {
            StartCoroutine(FuckingDieMotherfucker()); //die into a ragdoll with the same texture
            return;
        }

        // With state nul Update runs neither branch until WaitForReact restores Attack or Idle.
        state = States.nul; //turn off AI temporarily.

        // Stopping both the animation and the agent freezes the enemy for the React clip.
        animation.Stop(); //stop any movement
        navMeshAgent.isStopped = true;

        CrossFade("React"); //play React clip

        if (player)
            transform.LookAt(player.transform); //Look at player

        Audio.instance.PlaySound(hitReactSound, soundVolume, transform.position);

        reactedOnce = true;
        StartCoroutine(WaitForReact()); //Wait a bit
    }

    /// <summary>
    /// once gates the one-time aggro sound of non-patrolling enemies.
    /// </summary>
    bool once = false, reactedOnce = false;
    States prevStat;
    IEnumerator WaitForReact()
    {
        // Waits out the React clip scaled by its speed, then resumes the attack on its target, or
        // Idle without one.
        yield return new WaitForSeconds(GetClip("React").animationClip.length / GetClip("React").speed); //wait

        state = objectToAttack ? States.Attack : States.Idle;
        navMeshAgent.isStopped = false;
    }

    /// <summary>
    /// Reads the texture index before the object goes, waits for the end of the frame, then spawns
    /// the ragdoll at the enemy's pose. Destroy takes effect after the frame, so the transform is
    /// still readable. The ragdoll needs a randomTexture whenever this enemy has one.
    /// </summary>
    IEnumerator FuckingDieMotherfucker()
    {
        int t = 0;
        if (this.GetComponent<randomTexture>())
        {
            t = gameObject.GetComponent<randomTexture>().activeTexture;
        }
        yield return new WaitForEndOfFrame();

        Destroy(gameObject);
        var ragdollInstance = Instantiate(ragdoll, transform.position, transform.rotation);
        if (this.GetComponent<randomTexture>())
        {
            ragdollInstance.GetComponent<randomTexture>().applyNewTexture(t);
        }
    }
    /// <summary>
    /// Each array needs an element before GetClip first draws from it.
    /// </summary>
    public WalkClip[] walkClips;
    public WalkClip[] runClips;
    public AttackClip[] attackClips;

    /// <summary>
    /// Set only in Update, and only while the multiplayer menu exists.
    /// </summary>
    GameObject player;
}

[System.Serializable]
public class AttackClip : Clip
{
    /// <summary>
    /// Seconds from the start of the attack clip to the damage check in DoAttack.
    /// </summary>
    public float secondsToDoAttack;
}

/// <summary>
/// name is the lookup key in GetClip for ids other than Attack, Walk and Run. speed scales playback
/// and also the React and Reload waits.
/// </summary>
[System.Serializable]
public class Clip
{
    public string name;
    public AnimationClip animationClip;
    public WrapMode wrapMode;
    public float speed;
}
