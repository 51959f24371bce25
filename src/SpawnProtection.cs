/*
 * Flashes a protection tint on this renderer when GetHit is called, then fades it out.
 */
using UnityEngine;

public class SpawnProtection : MonoBehaviour {
	public string Team;
	public Color ProtectionColor = Color.red;
	public AudioClip HitClip;
	
	Color current;
	
	void Start(){
		current = ProtectionColor;
		current.a = 0f;
		GetComponent<Renderer>().material.color = current;
	}
	
	void Update(){
		// Alpha falls 5 per second, so a full alpha of 1 clears in 0.2 s.
		current.a -= 5f * Time.deltaTime;
		if (current.a <= 0f)
			current.a = 0f;
		GetComponent<Renderer>().material.color = current;
	}
	
	public void GetHit(){
		current = ProtectionColor;
	}
}
