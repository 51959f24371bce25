/*
 * Wraps an array of XmlSaveWaves so the whole array serializes as one object.
 */
using System;
using UnityEngine;
[Serializable]
public class XmlSaveWavesContainer
{
    public XmlSaveWaves[] xsw;
    public XmlSaveWavesContainer()
    {

    }

    public XmlSaveWavesContainer(XmlSaveWaves[] xsw)
    {
        this.xsw = xsw;
    }
}
