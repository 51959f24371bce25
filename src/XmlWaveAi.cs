/*
 * Serializable enemy entry with a prefab name and count; Wave parses it from JSON and loads the
 * prefab by that name from Resources.
 */
using System;
using UnityEngine;
[Serializable]
public class XmlWaveAi
{
    public string prefab;
    public int numberToSpawn;

    public XmlWaveAi()
    {

    }

    public XmlWaveAi(string prefab, int numberToSpawn)
    {
        this.prefab = prefab;
        this.numberToSpawn = numberToSpawn;
    }
}
