/*
 * Turns a light on or off: Start applies the turnOn setting, and each press of G read through
 * ControlFreak2's input flips it, plays the OnOffAudio clip on the required AudioSource and sets
 * the light to match.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]

public class Flashlight : MonoBehaviour {
    public bool turnOn;
    public Light flashLight;
    public AudioClip OnOffAudio;

	void Start () {
        if (turnOn)
        {
            flashLight.enabled = true;
        }
        else
        {
            flashLight.enabled = false;
        }

    }
	
	void Update () {
	
	    if(ControlFreak2.CF2Input.GetKeyDown(KeyCode.G))
        {
            turnOn = !turnOn;
            flashLightOnOff();
        }
	}

    void flashLightOnOff()
    {
        GetComponent<AudioSource>().clip = OnOffAudio;
        GetComponent<AudioSource>().Play();

        if (turnOn)
        {
            flashLight.enabled = true;
        }
        else
        {
            flashLight.enabled = false;
        }
    }
}
