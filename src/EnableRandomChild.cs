/*
 * On Awake, activates one randomly chosen child; the object needs at least one child.
 */
using UnityEngine;

public class EnableRandomChild : MonoBehaviour
{
    void Awake()
    {
        transform.GetChild(Random.Range(0, transform.childCount)).gameObject.SetActive(true);
    }
}
