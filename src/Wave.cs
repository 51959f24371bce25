/*
 * One wave: a popup message, its enemy types with counts, its spawn points and a start sound. The
 * first constructor rebuilds a wave from JSON entries, the second makes a working copy of another
 * wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class Wave
{
    public string msg;
    public List<WaveAi> Ai;
    public List<Transform> spawnPoints;
    public AudioClip sound;

    public Wave(string msg, string[] ai)
    {
        this.msg = msg;
        List<WaveAi> AiTemp = new List<WaveAi>();
        // Each string is parsed as XmlWaveAi and entries loading the same prefab merge, so counts
        // 3 and 2 for one prefab give one WaveAi of 5; spawnPoints and sound stay unset.
        foreach (string json in ai)
        {

            bool exists = false;
            foreach (WaveAi waveAi in AiTemp)
            {
                if (waveAi.prefab == Resources.Load<GameObject>(JsonUtility.FromJson<XmlWaveAi>(json).prefab))
                {
                    waveAi.numberToSpawn += JsonUtility.FromJson<XmlWaveAi>(json).numberToSpawn;
                    exists = true;
                    break;
                }

            }

            if (!exists)
            {
                AiTemp.Add(new WaveAi(Resources.Load<GameObject>(JsonUtility.FromJson<XmlWaveAi>(json).prefab), JsonUtility.FromJson<XmlWaveAi>(json).numberToSpawn));
            }


        }

        Ai = AiTemp;

    }

    public Wave(string msg, List<WaveAi> wa, AudioClip s, List<Transform> spawns)
    {
        List<WaveAi> AiTemp = new List<WaveAi>();
        foreach (WaveAi waveAi in wa)
        {
            // New WaveAi objects keep the copy's counts separate from the source, and each prefab
            // is loaded again from Resources by name.
            AiTemp.Add(new WaveAi((GameObject)Resources.Load(waveAi.prefab.name), waveAi.numberToSpawn));
        }
        sound = s;
        // The list is stored as passed, so callers hand in their own copy.
        spawnPoints = spawns;

        Ai = AiTemp;
        this.msg = msg;

    }
}
