/*
 * Extends Clip with a walk speed, serializable for the Inspector.
 */
using UnityEngine;
[System.Serializable]
public class WalkClip : Clip
{
    public float walkSpeed;
}
