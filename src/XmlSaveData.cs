/*
 * Serializable save record for XmlSerializer: level, game mode, timing, ammunition, player state,
 * wave progress and objective counters, each under a named XML attribute. It mirrors Save's
 * fields, but adds loadout and pos, and keeps waves as a string where Save holds an
 * XmlSaveWavesContainer.
 */
using System;
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;
[Serializable]
public class XmlSaveData
{
    [XmlAttribute("Level name")]
    public string levelName;

    [XmlAttribute("Game mode")]
    public string spGameMode;

    [XmlAttribute("Enemy type")]
    public string enemyType;

    [XmlAttribute("Save time")]
    public DateTime saveTime;

    [XmlAttribute("Span time")]
    public double spanTime;

    [XmlAttribute("Max ai")]
    public int maxAi;

    [XmlAttribute("Kills")]
    public int kills;

    [XmlAttribute("Loadout")]
    public int[] loadout;

    //MAG
    [XmlAttribute("Nade count")]
    public int nadeCount;
    [XmlAttribute("Gun one bullets")]
    public int gunOneBullets;
    [XmlAttribute("Gun one clips")]
    public int gunOneClips;
    [XmlAttribute("Gun two bullets")]
    public int gunTwoBullets;
    [XmlAttribute("Gun two clips")]
    public int gunTwoClips;

    //POS
    [XmlAttribute("Player pos")]
    public float[] pos;
    /// <summary>
    /// Without XmlAttribute, XmlSerializer writes this public field as a child element rather than
    /// as an attribute.
    /// </summary>
    public Vector3 playerPos;
    [XmlAttribute("Player health")]
    public int playerHealth;
    [XmlAttribute("Upgrade points")]
    public int upgradePoints;

    //WAVE STUFF
    [XmlAttribute("Current wave")]
    public int currentWave;

    [XmlAttribute("Waves")]
    public string waves;


    [XmlAttribute("Number of collectible objects to spawn")]
    public int numberOfCollectibleObjectsToSpawn;

    [XmlAttribute("Remaining objects")]
    public int remainingObjects;

    [XmlAttribute("Match time in seconds")]
    public int matchTimeInSeconds;

    [XmlAttribute("Ai to kill")]
    public int aiToKill;
    [XmlAttribute("Kills remaining")]
    public int killRemain;



}
