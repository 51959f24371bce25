using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    public float destroyAfter = 15;

    // Start is called before the first frame update
    void Start()
    {
        // Destroys the object destroyAfter seconds after Start, 15 unless set in the Inspector.
        Destroy(gameObject, destroyAfter);
    }


}
