/*
 * One enemy type in a wave: its prefab and how many remain to spawn.
 */
using System;
using UnityEngine;
[Serializable]
public class WaveAi
{
    public GameObject  prefab;
    public int numberToSpawn;
    public WaveAi(GameObject prefab, int numberToSpawn)
    {
        this.prefab = prefab;
        this.numberToSpawn = numberToSpawn;
    }

}
