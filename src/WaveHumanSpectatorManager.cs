/*
 * Keeps the list of living player objects for survival: PlayerSpawned adds a player once and
 * enables the component, PlayerDied removes one and prunes entries whose objects were destroyed.
 * MultiplayerWaveManager reads players.Count for the survivors text and when the master client
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaveHumanSpectatorManager : MonoBehaviour
{

    public List<GameObject> players = new List<GameObject>(0);
    public bool happendAtleastOnce;

    public GameObject HUD;

    GameObject curCam;

    public int curPlayer;

    public static WaveHumanSpectatorManager instance;


    private void Awake()
    {

        instance = this;
    }

    public void PlayerSpawned(GameObject player)
    {
        this.enabled = true;
        happendAtleastOnce = true;
        if (!players.Contains(player))
        {

            players.Add(player);
        }
    }

    public void PlayerDied(GameObject g)
    {
        players.Remove(g);
        // Destroyed Unity objects compare false, and the i-- rechecks the index the next item
        // shifted into after RemoveAt.
        for(int i = 0; i < players.Count; i++)
        {

            if (!players[i])
            {
                players.RemoveAt(i);
                i--;
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(PhotonNetwork.room != null)
        {
            if ((string)PhotonNetwork.room.CustomProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.CustomProperties["GameMode"] == "DM"
                 || (string)PhotonNetwork.room.CustomProperties["GameMode"] == "YouVsBots")
            {
                
            }
        }

    }
}
