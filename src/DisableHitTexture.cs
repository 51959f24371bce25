/*
 * Each time the object is enabled, a coroutine waits lifeTime seconds (0.2 by default) and then
 * deactivates it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisableHitTexture : MonoBehaviour
{
    public float lifeTime = 0.2f;
    private void OnEnable()
    {
        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(lifeTime);
        gameObject.SetActive(false);
    }
}
