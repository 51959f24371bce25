/*
 * Scene component holding the live values of a save game, reachable through the static Instance
 * that Awake sets, with a later Awake replacing it. Its fields match XmlSaveData's, except that
 * waves is an XmlSaveWavesContainer and there is no loadout or pos.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Save : MonoBehaviour {

    public static Save Instance;

    public string levelName;
    public string spGameMode;
    public string enemyType;
    public System.DateTime saveTime;
    public double spanTime;
    public int maxAi;
    public int kills;

    //Mag
    public int nadeCount;
    public int gunOneBullets;
    public int gunOneClips;
    public int gunTwoBullets;
    public int gunTwoClips;

    //Pos
    public Vector3 playerPos;
    public int playerHealth;
    public int upgradePoints;

    //wave
    public int currentWave;
    public XmlSaveWavesContainer waves;

    public int numberOfCollectibleObjectsToSpawn;
    public int remainingObjects;

    public int matchTimeInSeconds;
    public int aiToKill;
    public int killRemain;

    private void Awake()
    {
        Instance = this;
    }
}
