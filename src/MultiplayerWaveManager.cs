/*
 * Runs survival waves over Photon: the master client spawns each wave's zombies, tracks them in
 * aiAlive and moves on once the current wave is spawned out and cleared, while every client shows
 * a countdown, a wave popup and counters. Progress is shared by buffered RPCs: init and
 * SetCurrentWave set the wave and the server time its countdown began, SetAiRemaining pushes the
 * count, and AiSpawned registers zombies with WaveZombieSpectatorManager. The master removes
 * finished waves, so its current wave is zombieWaves[0], while other clients keep the full list
 * and index by currentWave - 1. Nothing advances until PhotonNetwork.time is nonzero and the
 * room's GameMode is Survival.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MultiplayerWaveManager : Photon.PunBehaviour
{
    public List<Transform> waveSpawnPoints;
    /// <summary>
    /// Zombie cap, overwritten by the SetMaxAi RPC and recomputed by the master when each wave
    /// starts.
    /// </summary>
    int maxAi = 1;
    int currentWave = 1;//Keeps track of the wave
    public AudioClip WaveMultiplayerWinSound;
    public static MultiplayerWaveManager instance;
    /// <summary>
    /// Countdown length in whole seconds, compared against rounded server time.
    /// </summary>
    public int timeBetweenWaves;
    public Text timeBetweenWavesCountdownText;//When its countdown time
    public Text waveMessagePopupText;//Msg shows up
    public List<GameObject> aiAlive;//How many AI are left
    public List<Wave> zombieWaves;
    /// <summary>
    /// Upper bound for maxAi after it is scaled by the player count.
    /// </summary>
    public int maxAILimit = 25;

    //Sound control
    public AudioClip startWaveSound;
    public AudioClip endWaveSound;

    int aiSpawned;

    [HideInInspector]
    public double lastTimeWaveEnded;

    /// <summary>
    /// Last total sent through SetAiRemaining; the master compares against it so it only sends on
    /// change.
    /// </summary>
    int aiRemaining;

    public Text currentWaveText;
    public Text aiRemainingText;
    public Text survivorsAliveText;
    public Text spectatorsText;
    public Text killsText;

    bool firedOnce;
    float t;
    public GameObject popup;

    /// <summary>
    /// Untouched copies of the Inspector waves, keeping their own per-wave spawn points, from which
    /// Reset rebuilds zombieWaves.
    /// </summary>
    public List<Wave> BackUpListZombie = new List<Wave>();

    private void Awake()
    {
        instance = this;

        // Buffered so clients joining later also receive the room's AI setting; this runs before
        // the mode check, so it is sent in any room mode.
        if (PhotonNetwork.room!=null)
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("SetMaxAi", PhotonTargets.AllBufferedViaServer, RoomMultiplayerMenu.instance.maxAi);
               
            }
        if (PhotonNetwork.room == null || PhotonNetwork.room.CustomProperties["GameMode"].ToString() != "Survival")
        {
            this.enabled = false;
            return;
        }

        // Copies are taken before the spawn points are replaced below, and the Wave constructor
        // builds fresh WaveAi objects, so spawning from zombieWaves leaves the backup counts
        // intact.
        foreach (Wave wave in zombieWaves)
        {
            List<Transform> temp = new List<Transform>();
            foreach (Transform t in wave.spawnPoints)
            {
                temp.Add(t);
            }

            BackUpListZombie.Add(new Wave(wave.msg, wave.Ai, wave.sound, temp));
        }

        // Every wave then draws from the shared waveSpawnPoints instead of its own list.
        foreach (Wave wave in zombieWaves)
        {
            wave.spawnPoints.Clear();

            foreach (Transform t in waveSpawnPoints)
            {
                wave.spawnPoints.Add(t);
            }
        }

        StartCoroutine(WaitForServerTime());
    }
    [PunRPC]
    public void SetMaxAi(int max)
    {
        maxAi = max;
        RoomMultiplayerMenu.instance.maxAi = max;
    }
    IEnumerator WaitForServerTime()
    {

        // PhotonNetwork.time reads 0 until it is synchronised, so this polls once a second.
        while (Math.Round(PhotonNetwork.time) == 0)
        {
            yield return new WaitForSeconds(1);
        }
        if (PhotonNetwork.room.CustomProperties["GameMode"].ToString() != "Survival")
        {
            this.enabled = false;
        }
        else
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Buffered so clients joining later also start from wave 1 with the same countdown
                // start.
                gameObject.GetPhotonView().RPC("init", PhotonTargets.AllBuffered, Math.Round(PhotonNetwork.time));
            }
        }
    }
    
    /// <summary>
    /// Restores every wave from the backup, including its own spawn points rather than
    /// waveSpawnPoints, and restarts the countdown on all clients.
    /// </summary>
    public void Reset()
    {
        zombieWaves.Clear();
        foreach (Wave wave in BackUpListZombie)
        {
            List<Transform> temp = new List<Transform>();
            foreach (Transform t in wave.spawnPoints)
            {
                temp.Add(t);
            }

            zombieWaves.Add(new Wave(wave.msg, wave.Ai, wave.sound, temp));
        }

        aiSpawned = 0;
        gameObject.GetPhotonView().RPC("init", PhotonTargets.AllBuffered, Math.Round(PhotonNetwork.time));

    }
    [PunRPC]
    void init(double t)
    {
        currentWave = 1;
        lastTimeWaveEnded = t;
    }

    [PunRPC]
    void Respawn()
    {
        // Spawns the local player into team_1 only when RoomMultiplayerMenu has no player yet, so
        // living players are left alone.
        if (!RoomMultiplayerMenu.instance.Playerfind)
        {
            RoomMultiplayerMenu.instance.SpawnPlayer(RoomMultiplayerMenu.instance.team_1.teamName);
            RoomMultiplayerMenu.instance.gameObject.SendMessage("PlayerJoinedTeam", RoomMultiplayerMenu.instance.team_1.teamName, SendMessageOptions.DontRequireReceiver);
        }

    }

    [PunRPC]
    void SetCurrentWave(int i, double time)
    {
        currentWave = i;
        lastTimeWaveEnded = time;
    }

    [PunRPC]
    void GameOver()
    {
        // Stops the wave sound on this object's AudioSource before the win sound plays.
        GetComponent<AudioSource>().Stop();
        Audio.instance.PlaySound(WaveMultiplayerWinSound, 1, transform.position);

    }

    [PunRPC]
    void SetAiRemaining(int i)
    {
        aiRemaining = i;
    }

    [PunRPC]
    void AiSpawned(int id)
    {
        // Runs on every client, so each keeps its own list of zombies.
        WaveZombieSpectatorManager.instance.ZombieSpawned(id);
    }
    /// <summary>
    /// i is the wave that started. The master has removed finished waves, so that wave is at index 0
    /// there; other clients index their full list with i - 1. The bound check skips the sound when
    /// this client's list holds fewer waves.
    /// </summary>
    [PunRPC]
    void WaveStarted(int i)
    {
        int w = PhotonNetwork.isMasterClient ? 0 : i - 1;
        if (zombieWaves.Count > w)
        {
            GetComponent<AudioSource>().clip = zombieWaves[w].sound;
            GetComponent<AudioSource>().Play();
        }
    }
    
    void Update()
    {
        survivorsAliveText.text = "Survivors alive: " + WaveHumanSpectatorManager.instance.players.Count;
        killsText.text = "Kills: " + PhotonNetwork.player.CustomProperties["Kills"];

        // Nothing runs before server time is known, in any other mode, or once the last wave has
        // been removed.
        if (Math.Round(PhotonNetwork.time) == 0 || PhotonNetwork.room.CustomProperties["GameMode"].ToString() != "Survival" || zombieWaves.Count == 0) return;
        
        #region CountdownStartingNextWave
        //Wait for countdown until actually starting wave
        if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) < timeBetweenWaves)
        {

            timeBetweenWavesCountdownText.gameObject.SetActive(true);
            // Example: timeBetweenWaves 10 with 3.4 s elapsed rounds to 3, showing 7 seconds.
            timeBetweenWavesCountdownText.text = "The next wave begins in " + (timeBetweenWaves - Math.Round(PhotonNetwork.time - lastTimeWaveEnded)).ToString() + " seconds.";

            // The master returns here, so it spawns nothing during the countdown; other clients
            // fall through to the display update.
            if (PhotonNetwork.isMasterClient)
            {
                currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + zombieWaves.Count - 1);
                return;
            }
        }
        //Once time hits start the wave with the message that pops up
        else if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) == timeBetweenWaves)
        {
            // Before the first wave, every client without a player gets one.
            if (currentWave == 1 && PhotonNetwork.isMasterClient)
            {
                gameObject.GetPhotonView().RPC("Respawn", PhotonTargets.All, null);
            }
            timeBetweenWavesCountdownText.gameObject.SetActive(false);


            currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + zombieWaves.Count - 1);
            waveMessagePopupText.gameObject.SetActive(true);

            // The master's current wave sits at index 0, while other clients index their full
            // list.
            if (PhotonNetwork.isMasterClient)
            {
                waveMessagePopupText.text = zombieWaves[0].msg;

            }
            else
            {
                waveMessagePopupText.text = zombieWaves[currentWave - 1].msg;
            }

            // Hides the popup after two real-time seconds.
            StartCoroutine(WaitForSecondsRealtime(2f, HideWavePopupMessage));
            if (PhotonNetwork.isMasterClient)
            {
                if (!firedOnce)
                    gameObject.GetPhotonView().RPC("WaveStarted", PhotonTargets.AllBufferedViaServer, currentWave);
                // Example: a setting of 4 with 8 players gives 32, capped to 25 by maxAILimit.
                maxAi = RoomMultiplayerMenu.instance.maxAi * PhotonNetwork.room.PlayerCount;
                if (maxAi > maxAILimit)
                {
                    maxAi = maxAILimit;
                }
            }
            // The rounded time matches timeBetweenWaves for about a second of frames, so firedOnce
            // limits the start sound and the WaveStarted RPC to one each. It is cleared once the
            // countdown has passed.
            if (!firedOnce)
            {

                Audio.instance.PlaySound(startWaveSound, 1, transform.position);
                firedOnce = true;
            }

        }
        else if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) > timeBetweenWaves)
        {
            firedOnce = false;
        }
        #endregion
        #region SpawningAi


        //If its time to spawn
        if (PhotonNetwork.isMasterClient && aiAlive.Count != maxAi &&
            maxAi > aiAlive.Count)
        {
            //Set the ammount of ai left to spawn and display it on text.
            int aiLeftToSpawn = 0;
            // Only the master gets here, while fewer than maxAi zombies are alive, and it spawns
            // at most one per frame; this sums the current wave's zombies still to spawn.
            foreach (WaveAi wa in zombieWaves[0].Ai)
            {
                aiLeftToSpawn += wa.numberToSpawn;
            }


            // Example: 6 left to spawn and 4 alive give 10, sent only when that differs from
            // aiRemaining.
            if (aiLeftToSpawn + aiAlive.Count != aiRemaining)
            {
                aiRemainingText.text = "Ai remaining: " + (aiLeftToSpawn + aiAlive.Count);
                gameObject.GetPhotonView().RPC("SetAiRemaining", PhotonTargets.AllBuffered, aiLeftToSpawn + aiAlive.Count);
            }

            #region StartNextWave
            //After the ai from that wave are killed in the list, start next wave.
            if (zombieWaves[0].Ai.Count + aiAlive.Count == 0)
            {

                //Remove the old wave
                zombieWaves.RemoveAt(0);
                //If its the last wave, end the game

                if (zombieWaves.Count == 0)
                {
                    // Buffered so clients joining after the end also receive the game-over sound.
                    gameObject.GetPhotonView().RPC("GameOver", PhotonTargets.AllBuffered, null);
                    //Game over
                    return;
                }
                else
                {
                    //Make current wave next wave, update time to current time for countdown
                    gameObject.GetPhotonView().RPC("SetCurrentWave", PhotonTargets.AllBuffered, currentWave + 1, Math.Round(PhotonNetwork.time));
                    // Restarting the countdown and respawning dead players happen together when a
                    // wave is cleared; the start sound below plays only on the master.
                    gameObject.GetPhotonView().RPC("Respawn", PhotonTargets.AllViaServer, null);
                    //Audio
                    Audio.instance.PlaySound(startWaveSound, 1, transform.position);
                }
            }
            #endregion
            else if (zombieWaves[0].Ai.Count != 0)
            {
                #region Spawning

                //Reset location to pick from for the next wave if its 0

                if (zombieWaves[0].spawnPoints.Count == 0)
                {
                    // Each point is used once per refill, so zombies spread over all points before
                    // any point repeats.
                    foreach (Transform sp in waveSpawnPoints)
                    {
                        zombieWaves[0].spawnPoints.Add(sp);
                    }
                }

                //Random location to spawn   
                int pick = UnityEngine.Random.Range(0, zombieWaves[0].spawnPoints.Count);
                //Random zombie to spawn
                int randomZombie = new System.Random(System.DateTime.Now.Millisecond).Next(0, zombieWaves[0].Ai.Count);
                //Spawn it and add him to list
                GameObject g = PhotonNetwork.Instantiate(zombieWaves[0].Ai[randomZombie].prefab.name, zombieWaves[0].spawnPoints[pick].position, Quaternion.identity, 0);
                // aiAlive gates further spawns and the end of the wave, which only comes once this
                // list is empty.
                aiAlive.Add(g);
                aiSpawned += 1;


                //Remove from the remaining and remove the spawn location it was used
                zombieWaves[0].Ai[randomZombie].numberToSpawn -= 1;
                // Removing the used point keeps the once-per-refill rule.
                zombieWaves[0].spawnPoints.RemoveAt(pick);

                //Remove zombie from wave since we are done with it
                if (zombieWaves[0].Ai[randomZombie].numberToSpawn == 0)
                {
                    // Emptied entries are dropped so the random pick only chooses types with
                    // zombies left, and Ai.Count reaching 0 marks the wave fully spawned.
                    zombieWaves[0].Ai.RemoveAt(randomZombie);
                }

                // Other clients find the new zombie by its network view id.
                gameObject.GetPhotonView().RPC("AiSpawned", PhotonTargets.AllBuffered, g.GetPhotonView().viewID);
                #endregion
            }
        }
        #endregion
        #region LocalVariableUpdate



        aiRemainingText.text = "Ai remaining: " + aiRemaining;
        // Example with 5 waves, on wave 3: the master holds 3 waves, so 3 + 3 - 1 = 5; other
        // clients hold all 5.
        currentWaveText.text = "Wave#: " + currentWave + "/" + (PhotonNetwork.isMasterClient ? currentWave + zombieWaves.Count - 1 : zombieWaves.Count);

        #endregion
    }

    /// <summary>
    /// When this client becomes master with other players still listed, it drops the first
    /// currentWave - 1 waves so the current wave is at index 0 as master logic expects, then
    /// restarts the countdown for everyone; on wave 3 it removes two waves.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {

        if (WaveHumanSpectatorManager.instance)
        {

            if (WaveHumanSpectatorManager.instance.players.Count - 1 != 0 && PhotonNetwork.isMasterClient)
            {

                for (int i = 0; i < currentWave - 1; i++)
                {
                    zombieWaves.RemoveAt(0);
                }

                gameObject.GetPhotonView().RPC("SetCurrentWave", PhotonTargets.AllBuffered, currentWave, Math.Round(PhotonNetwork.time));



            }
        }
    }

    void HideWavePopupMessage()
    {
        waveMessagePopupText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits in whole real-time seconds, unaffected by Time.timeScale: the loop runs while i &lt;
    /// seconds, so 2f waits 2 s and 2.5f waits 3 s, then invokes the callback.
    /// </summary>
    public static IEnumerator WaitForSecondsRealtime(float seconds, Action callback)
    {
        for (int i = 0; i < seconds; i++)
        {
            yield return new WaitForSecondsRealtime(1);
        }
        callback();
    }

}
