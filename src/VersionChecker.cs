/*
 * Exposes a version number and a popup through a static instance set in Awake.
 */
using UnityEngine;

public class VersionChecker : MonoBehaviour
{
    public static VersionChecker instance;
    public GameObject popup;

    private void Awake()
    {
        instance = this;
    }

    public int currentVersion = 1;
}
