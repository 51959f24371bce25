/*
 * Opens whatever URL is passed in through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using CnControls;

public class LinkMobile : MonoBehaviour {


    public void moreGames(string url)
    {
        Application.OpenURL(url);
    }

}
