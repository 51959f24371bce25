/*
 * Plays a random clip from debrisSounds whenever a collision's relative speed exceeds 50 units per
 * second.
 */
using UnityEngine;

public class DebrisScript : MonoBehaviour
{
	[Header("Audio")]
	public AudioClip[] debrisSounds;
	public AudioSource audioSource;

	void OnCollisionEnter(Collision collision)
	{
		if (collision.relativeVelocity.magnitude > 50f)
		{
			audioSource.clip = debrisSounds[Random.Range(0, debrisSounds.Length)];
			audioSource.Play();
		}
	}
}
