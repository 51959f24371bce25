/*
 * Serializable set of four textures for head, body, hands and legs.
 */
using UnityEngine;
[System.Serializable]
public class TextureGroup
{
    public Texture head;
    public Texture body;
    public Texture hands;
    public Texture legs;
}
