/*
 * Serializable wave entry: a message and its enemy entries as JSON strings, the input Wave's first
 * constructor takes.
 */
using System;
using UnityEngine;
[Serializable]
public class XmlSaveWaves
{
    public string msg;
    public string[] Ai;

    public XmlSaveWaves()
    {

    }

    public XmlSaveWaves(string msg, string[] ai)
    {
        this.msg = msg;
        Ai = ai;
    }

}
