/*
 * While the WeaponScript on the same object reports aimed, draws the scope texture at full screen
 * height and 1.8 times that width, centered, and hides the listed objects; otherwise it shows them
 * again.
 */
using UnityEngine;

[AddComponentMenu("FPS system/Weapon System/SniperScope")]
public class SniperScope : MonoBehaviour {
    public Texture2D scopeTexture;
    public GameObject[] objectsToDeactivate;

    private WeaponScript weapScript;
	
    void Awake () {
        weapScript = gameObject.GetComponent<WeaponScript>();
	}

    void OnGUI ()
    {
        if (weapScript.aimed)
        {
            // At 1080 height the texture is 1944 wide and starts 972 left of center.
            GUI.DrawTexture(new Rect(Screen.width / 2 - (Screen.height * 1.8f) / 2, Screen.height / 2 - Screen.height / 2, Screen.height * 1.8f, Screen.height), scopeTexture);
            for (int i = 0; i < objectsToDeactivate.Length; i++)
            {
                objectsToDeactivate[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < objectsToDeactivate.Length; i++)
            {
                objectsToDeactivate[i].SetActive(true);
            }
        }

    }
}
