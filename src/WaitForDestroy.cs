/*
 * Removes a spawned object after lifeTime, and escape is forced on outside a room. Networked
 * objects with a PhotonView are destroyed by their owner. Other objects are destroyed locally
 * unless the game mode is one of the three listed, where they stay.
 */
using System.Collections;
using UnityEngine;

public class WaitForDestroy : Photon.MonoBehaviour {
    public float lifeTime = 2f;
    [Tooltip("Tick this boss on objects that wont have a photon view.")]
    public bool escape;

    void Awake ()
    {
        if(PhotonNetwork.room == null){
            escape = true;
        }
    }
    IEnumerator Start () {
        if (!escape && GetComponent<PhotonView>()) {
            yield return new WaitForSeconds(lifeTime);
            if (photonView.isMine) {
                PhotonNetwork.Destroy(photonView);
            }
        } else if(ConnectMenu.instance.gameMode != "SpClearArea" &&
           ConnectMenu.instance.gameMode != "SpClearZoneObject" && 
           ConnectMenu.instance.gameMode != "SpClearZoneTime"){
            Destroy(gameObject,lifeTime);
        }
	}
}
