/*
 * Runs wave-survival rounds over Photon: the master client alone ticks timers, spawns AI and
 * counts kills, broadcasting its whole state through Sync, which other clients copy in
 * SyncActualDataRPC and draw in OnGUI. Control passes from Start through the DelayStart countdown
 * to SetupWave and the Spawn loop; Update notices when every spawned AI is dead and calls
 * FinishedWave, whose NextWave countdown either advances CurrentWave into SetupWave or, after the
 * last wave, announces completion. Completion leads through DelayRestart to ResetMode, which
 * clears each client's state and restarts at wave 0. RemoveAI reports a kill, and a new master
 * resumes from synced state.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry per wave; Folder lists comma-separated subfolders of Resources/WaveAI from which that
/// wave's AI prefabs are picked at random.
/// </summary>
[System.Serializable]
public class WaveConfig
{
    public int SpawnAmount = 10;
    public float TimeBetweenSpawns = 0.8f;
    public string Folder = "NORMAL";
}

public class m_WaveManager : PunBehaviour
{
    
    /// <summary>
    /// Assigned in Start, so the most recently started manager is the one reachable here.
    /// </summary>
    public static m_WaveManager instance;
    public List<WaveConfig> WaveList = new List<WaveConfig>();
    public GameObject[] SpawnPoints;

    [HeaderAttribute("Restarting")]
    public float RestartTimer = 10f;
    [HideInInspector]
    public float RestartTimerReset = 10f;

    [HeaderAttribute("Restricting")]
    public int MaxCapPerScene = 5;

    [HideInInspector]
    public float TimeBetweenWaves = 10f;
    [HideInInspector]
    public float TimeBetweenWavesReset = 10f;

    [HideInInspector]
    public int CurrentWave = 0;

    [HideInInspector]
    public int AmountToSpawn = 0;
    [HideInInspector]
    public int CurrentSpawnAmount = 0;
    [HideInInspector]
    public int CurrentAliveAmount = 0;

    [HideInInspector]
    public bool LoadingNextWave = false;
    [HideInInspector]
    public bool WaveInProgress = false;

    [HideInInspector]
    public int AmountKilled = 0;

    PhotonView pv;
    /// <summary>
    /// Lets Update tick TimeBetweenWaves; the countdown coroutines set it and clear it when they
    /// finish.
    /// </summary>
    bool StartTimer;
    bool IsCompleted;

    [HideInInspector]
    public GUISkin skin;

    private void Start()
    {
        if (pv == null)
        {
            pv = GetComponent<PhotonView>();
        }

        TimeBetweenWaves = TimeBetweenWavesReset;
        RestartTimer = RestartTimerReset;

        instance = this;

        if (PhotonNetwork.isMasterClient)
        {
            // Buffered, so players joining later also look up the spawn points when the buffer is
            // replayed to them.
            pv.RPC("SyncSpawns", PhotonTargets.AllBuffered);
            StartCoroutine(DelayStart());

            Sync();
        }
    }

    [PunRPC]
    void SyncSpawns()
    {
        // Only active objects carrying the waveSpawn tag are found.
        SpawnPoints = GameObject.FindGameObjectsWithTag("waveSpawn");
    }

    bool IsRestarting = false;
    private void Update()
    {
        if (PhotonNetwork.isMasterClient == false)
            return;

        if (IsRestarting == false)
        {
            // A wave ends once all AmountToSpawn have been spawned and none is alive, e.g. 10 of
            // 10 spawned with 0 alive; setting LoadingNextWave first keeps this from firing again
            // on the next frame.
            if (LoadingNextWave == false && CurrentAliveAmount <= 0 && CurrentSpawnAmount >= AmountToSpawn && WaveInProgress == true)
            {
                LoadingNextWave = true;
                WaveInProgress = false;

                FinishedWave();
            }

            if (StartTimer == true && LoadingNextWave == true && WaveInProgress == false)
            {
                // Clamped at zero; the countdown loops then see no time left and exit.
                if (TimeBetweenWaves < 0.0f)
                {
                    TimeBetweenWaves = 0.0f;
                    return;
                }

                TimeBetweenWaves -= Time.deltaTime;
            }
        }
        else
        {
            if (RestartTimer < 0.0f)
            {
                RestartTimer = 0.0f;
                return;
            }

            // DelayRestart stops waiting once this falls to 0.1 or below.
            RestartTimer -= Time.deltaTime;
        }

    }

    IEnumerator DelayStart()
    {
        AmountToSpawn = 0;
        CurrentSpawnAmount = 0;
        LoadingNextWave = true;

        StartTimer = true;

        // Polls every 0.1 s, syncing the remaining time while Update ticks it, so a 10 s countdown
        // sends about 100 Syncs; it also ends if this client stops being master.
        while (TimeBetweenWaves > 0.0f && LoadingNextWave == true && WaveInProgress == false && StartTimer == true && PhotonNetwork.isMasterClient)
        {
            Sync();
            yield return new WaitForSeconds(0.1f);
        }

        StartTimer = false;
        Sync();
        yield return new WaitForSeconds(0.3f);
        SetupWave();

    }

    IEnumerator Spawn()
    {
        // After a 0.5 s pause the flags switch to the in-progress phase, which Update needs before
        // it can end the wave.
        yield return new WaitForSeconds(0.5f);
        LoadingNextWave = false;
        WaveInProgress = true;
        Sync();
        while (CurrentSpawnAmount < AmountToSpawn && LoadingNextWave == false)
        {
            // Each attempt waits the wave's TimeBetweenSpawns, so 10 spawns at 0.8 s take at least
            // 8 s when no cap is hit.
            yield return new WaitForSeconds(WaveList[CurrentWave].TimeBetweenSpawns);

            if (SpawnPoints.Length <= 0)
            {
                Debug.LogError("Cannot spawn anything due to no spawnpoints, Destroying this component!");
                Destroy(this.gameObject);
                yield return null;
            }

            // Two caps apply, MaxCapPerScene and maxAi times the player count: with a cap of 5,
            // maxAi 3 and 2 players, the lower limit of 5 holds. A blocked attempt waits 5 s more
            // before retrying.
            if (CurrentAliveAmount < MaxCapPerScene)
            {
                //Dirty but needed
                if(CurrentAliveAmount < RoomMultiplayerMenu.instance.maxAi * PhotonNetwork.playerList.Length)
                {
                    SpawnAI();
                }
                else
                {
                    Debug.Log("[SERVER] Rechecking for a free slot, to many AI at the moment Max Per Player(" + RoomMultiplayerMenu.instance.maxAi + ") / Total (" + RoomMultiplayerMenu.instance.maxAi * PhotonNetwork.playerList.Length + ")");
                    yield return new WaitForSeconds(5f);
                }
            }
            else
            {
                Debug.Log("[SERVER] Rechecking for a free slot, to many AI at the moment Max(" + MaxCapPerScene + ")");
                yield return new WaitForSeconds(5f);
            }
        }
    }

    void SpawnAI()
    {
        // Stops at the wave's target even if called again.
        if (CurrentSpawnAmount == AmountToSpawn)
            return;

        if (PhotonNetwork.isMasterClient == false)
            return;

        // An empty Folder list spawns nothing and leaves the counters unchanged.
        List<SplitAiFolders> folders = SplitAI();
        if (folders.Count == 0)
            return;

        int randFolder = Random.Range(0, folders.Count);
        GameObject[] resGOs = Resources.LoadAll<GameObject>("WaveAI/" + folders[randFolder].Folder);
        int index = Random.Range(0, resGOs.Length);
        int spawnIndex = Random.Range(0, SpawnPoints.Length);
        if (PhotonNetwork.masterClient != null)
        {
            // The prefab is addressed by its Resources path, WaveAI/<folder>/<prefab name>, and
            // created as a room-owned scene object.
            PhotonNetwork.InstantiateSceneObject("WaveAI/" + folders[randFolder].Folder + "/" + resGOs[index].name, SpawnPoints[spawnIndex].transform.position, SpawnPoints[spawnIndex].transform.rotation, 0, null);
        }
        CurrentSpawnAmount += 1;
        CurrentAliveAmount += 1;
        Sync();
    }


    void SetupWave()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Reads the current wave's target and clears the kill count for the new wave.
            AmountToSpawn = WaveList[CurrentWave].SpawnAmount;
            AmountKilled = 0;

            // Every client, including later joiners, plays the wave-start sound.
            pv.RPC("SyncWaveStart", PhotonTargets.AllBuffered);

            StartCoroutine(Spawn());
            // Reset here so the countdown after this wave starts from the full value.
            TimeBetweenWaves = TimeBetweenWavesReset;
            Sync();
        }
    }

    [PunRPC]
    void SyncWaveStart()
    {
        Audio.instance.PlaySound(Audio.instance.WaveStart, 1f, Vector3.zero);
    }

    void FinishedWave()
    {
        StartCoroutine(NextWave());
    }

    IEnumerator NextWave()
    {
        // Runs only on the master, since Update starts it there, so this sound plays on that
        // client alone.
        Audio.instance.PlaySound(Audio.instance.WaveEnd, 1f, Vector3.zero);
        AmountToSpawn = 0;
        CurrentSpawnAmount = 0;
        LoadingNextWave = true;

        StartTimer = true;

        // The last condition skips the countdown after the final wave: with 3 waves, finishing
        // index 2 fails 2 < 2 and goes straight to completion.
        while (TimeBetweenWaves > 0.0f && LoadingNextWave == true && WaveInProgress == false && StartTimer == true && PhotonNetwork.isMasterClient && CurrentWave < WaveList.Count - 1)
        {
            Sync();
            yield return new WaitForSeconds(0.1f);
        }

        StartTimer = false;
        Sync();
        if (CurrentWave < WaveList.Count - 1)
        {
            CurrentWave += 1;
            SetupWave();
        }
        else
        {
            SyncCompleted();
            StopCoroutine(NextWave());
            StopCoroutine(Spawn());
        }
    }

    void SyncCompleted()
    {
        // Not buffered, so only players present at that moment see the completion.
        pv.RPC("RPCSyncCompleted", PhotonTargets.All);

    }

    [PunRPC]
    void RPCSyncCompleted()
    {
        IsCompleted = true;

        Audio.instance.PlaySound(Audio.instance.WinSound, 1f, Vector3.zero);

        // With no saved value a first win counts from zero.
        int wins = m_PrefsHandler.GetInt("Win", 0);
        m_PrefsHandler.SetInt("Win", wins + 1);

        // Every client records its own win; only the master drives the restart.
        if (PhotonNetwork.isMasterClient == false)
            return;

        StartCoroutine(DelayRestart());
    }

    private void OnGUI()
    {
        GUI.skin = skin;

        // Outside Wave Survival the component switches itself off, though this frame still draws.
        if (RoomMultiplayerMenu.instance.gameMode != "Wave Survival")
        {
            enabled = false;
        }

        if (IsRestarting == false)
        {
            if (IsCompleted == false)
            {
                if (LoadingNextWave == true && StartTimer == true)
                {
                    // RoundToInt shows 9.6 s left as 10.
                    GUI.Box(new Rect((Screen.width / 2) - 150.0f, 35.0f, 250.0f, 25.0f), "Starting Wave In : " + Mathf.RoundToInt(TimeBetweenWaves));
                    return;
                }

                if (LoadingNextWave == false && WaveInProgress == true)
                {
                    GUI.Box(new Rect((Screen.width / 2) - 130.0f, 35.0f, 250.0f, 25.0f), "Zombies (" + AmountKilled + "/" + AmountToSpawn + ")");

                    // CurrentWave is zero-based, so one is added: the first wave shows as 1 of the total.
                    GUI.Box(new Rect((Screen.width / 2) - 110.0f, 70.0f, 200.0f, 25.0f), "Wave (" + (CurrentWave + 1) + "/" + WaveList.Count + ")");
                }
            }
            else
            {
                GUI.Box(new Rect((Screen.width / 2) - 150.0f, 70.0f, 300.0f, 30.0f), "CONGRATS, COMPLETED!!!");
            }
            return;
        }

        GUI.Box(new Rect((Screen.width / 2) - 150.0f, 35.0f, 250.0f, 30.0f), "Restarting In (" + Mathf.RoundToInt(RestartTimer) + ")");
    }

    public void RemoveAI()
    {
        // Sent to all, but only the master changes the counters; the rest learn them from its next
        // Sync.
        pv.RPC("SyncRemoveAI", PhotonTargets.AllBuffered);
    }

    public void SyncActualData(int currentWave, int amountToSpawn, int currentSpawned, int currentAlive, bool waveInProgress, bool loadingWave, int killedAmount, float restartTimer, bool isRestarting, bool startTimer, float timeBetweenWaves, int maxPerPlayer, int aliveZombies, bool completed)
    {
        // Arguments go positionally, so their order must match SyncActualDataRPC's parameters.
        pv.RPC("SyncActualDataRPC", PhotonTargets.AllBuffered, currentWave, amountToSpawn, currentSpawned, currentAlive, waveInProgress, loadingWave, killedAmount, restartTimer, isRestarting, startTimer, timeBetweenWaves, maxPerPlayer, aliveZombies, completed);
    }

    [PunRPC]
    void SyncActualDataRPC(int currentWave, int amountToSpawn, int currentSpawned, int currentAlive, bool waveInProgress, bool loadingWave, int killedAmount, float restartTimer, bool isRestarting, bool startTimer, float timeBetweenWaves, int maxPerPlayer, int aliveZombies, bool completed)
    {
        // The master owns this state and ignores its own broadcast.
        if (PhotonNetwork.isMasterClient)
            return;

        CurrentWave = currentWave;
        AmountToSpawn = amountToSpawn;
        CurrentSpawnAmount = currentSpawned;
        CurrentAliveAmount = currentAlive;
        WaveInProgress = waveInProgress;
        LoadingNextWave = loadingWave;
        AmountKilled = killedAmount;
        RestartTimer = restartTimer;
        IsRestarting = isRestarting;
        StartTimer = startTimer;
        TimeBetweenWaves = timeBetweenWaves;
        MaxCapPerScene = maxPerPlayer;
        // Sync passes CurrentAliveAmount for both currentAlive and aliveZombies, so this repeats
        // the earlier assignment.
        CurrentAliveAmount = aliveZombies;
        IsCompleted = completed;
    }

    [PunRPC]
    void SyncRemoveAI()
    {
        if (PhotonNetwork.isMasterClient)
        {
            CurrentAliveAmount -= 1;
            AmountKilled += 1;
            Sync();
        }
    }

    IEnumerator DelayRestart()
    {
        // Leaves the completion message up for 5 s before the restart countdown shows.
        yield return new WaitForSeconds(5f);

        IsRestarting = true;
        WaveInProgress = false;

        Sync();

        // Update ticks RestartTimer; this loop only syncs it every 0.1 s until it reaches 0.1 or a
        // flag changes.
        while (RestartTimer > 0.1f && IsCompleted == true && WaveInProgress == false && IsRestarting == true)
        {
            Sync();
            yield return new WaitForSeconds(0.1f);
        }

        ResetMode();
    }


    public void ResetMode()
    {
        // Buffered to all clients, so each clears its own copy of the state.
        pv.RPC("RPCResetMode", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    void RPCResetMode()
    {
        CurrentWave = 0;
        AmountToSpawn = 0;
        CurrentSpawnAmount = 0;
        CurrentAliveAmount = 0;
        LoadingNextWave = false;
        WaveInProgress = false;
        TimeBetweenWaves = TimeBetweenWavesReset;
        AmountKilled = 0;
        StartTimer = false;
        IsCompleted = false;
        RestartTimer = RestartTimerReset;
        IsRestarting = false;

        // On other clients this does nothing, since SetupWave acts only on the master.
        SetupWave();

    }

    void Sync()
    {
        // Each call adds another buffered RPC carrying the full state.
        SyncActualData(CurrentWave, AmountToSpawn, CurrentSpawnAmount, CurrentAliveAmount, WaveInProgress, LoadingNextWave, AmountKilled, RestartTimer, IsRestarting, StartTimer, TimeBetweenWaves, MaxCapPerScene, CurrentAliveAmount, IsCompleted);
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The new master rebinds spawn points and resumes from the last synced state: spawning
            // again unless a restart was under way, in which case it resumes the restart
            // countdown.
            pv.RPC("SyncSpawns", PhotonTargets.AllBuffered);

            if (IsRestarting == false)
            {
                StartCoroutine(Spawn());
            }
            else
            {
                StartCoroutine(DelayRestart());
            }
        }
    }

    List<SplitAiFolders> SplitAI()
    {
        // "NORMAL,FAST" gives two folders; empty pieces, as in "NORMAL,,FAST" or a trailing comma,
        // are dropped, but spaces are kept, so "NORMAL, FAST" yields " FAST".
        var splitted = WaveList[CurrentWave].Folder.Split(',');
        List<SplitAiFolders> folders = new List<SplitAiFolders>();
        foreach (var folder in splitted)
        {
            if(string.IsNullOrEmpty(folder) == false)
            {
                folders.Add(new SplitAiFolders(folder));
            }
        }

        return folders;
    }
}

/// <summary>
/// Wraps one folder name taken from a wave's Folder list.
/// </summary>
[System.Serializable]
public class SplitAiFolders
{
    public string Folder;

    public SplitAiFolders(string folder)
    {
        Folder = folder;
    }
}
