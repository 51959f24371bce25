using UnityEngine;

public class AdsQuanerio : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Requests the ad once, when this component starts in the scene.
        Garter.I.CallAd(2);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
