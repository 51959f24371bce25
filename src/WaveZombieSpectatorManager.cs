/*
 * Keeps each client's list of zombie objects, added by network view id and removed by object.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveZombieSpectatorManager : MonoBehaviour
{
    public List<GameObject> players = new List<GameObject>();
    public GameObject HUD;

    GameObject curCam;

    public int curPlayer;

    public static WaveZombieSpectatorManager instance;


    private void Awake()
    {
        instance = this;
    }

    public void ZombieSpawned(int id)
    {
        // If the lookup throws, for example when no view has that id, the zombie is simply left
        // out of the list.
        try
        {
            players.Add(PhotonView.Find(id).gameObject);
        }
        catch(System.Exception e)
        {
            
        }
    }
    public void ZombieDied(GameObject g)
    {
        players.Remove(g);
    }



}
