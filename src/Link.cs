using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class Link : MonoBehaviour {
#if UNITY_WEBGL
    [DllImport("__Internal")]
    private static extern void openWindow(string url);
#endif
    #region Promote function
    public void OpenQuanerio()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://games-portal-one.example/developers/studio");
#endif
    }
    public void Opencrazy()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://games-portal-two.example/t/studio");
#endif
    }
    public void OpenAgameSpill()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("http://www.agame.com/games/multiplayer-action-3d");
#endif
    }
    public void OpenY8()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://studio.games-portal-three.example/");
#endif
    }
    public void OpenDiscord()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://chat.example/invite/community");
#endif
    }
    public void OpenKizi10()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://www.kizi10.org/");
#endif
    }
    public void OpenAgamesMine()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("http://www.studio-games.example/");
#endif
    }
    public void OpenYoutube()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://video.example/channel/studio");
#endif
    }
    public void OpenAppFacebook()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://social.example/studio-games/");
#endif
    }
    public void OpenPlayStore()
    {
#if !UNITY_EDITOR && UNITY_WEBGL
    openWindow("https://store.example/apps/dev?id=0000000000000000000");
#endif
    }

    #endregion
}
