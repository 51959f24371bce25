/*
 * Keeps a UI element over a world object. At Start it is parented to the first Canvas found, and
 * each frame it projects anchorGo plus offset to the screen through the main camera. It is shown
 * while the anchor's collider bounds lie in the camera frustum. With DontShowWhenBlocked, a ray
 * from that point toward the player must also hit the player first. Hiding sets alpha to 0 and
 * deactivates every child, and the element destroys itself once the anchor is gone.
 */
using UnityEngine;

public class FloatingImage : MonoBehaviour {

    public GameObject anchorGo;
    public Vector3 offset;

    public bool DontShowWhenBlocked;

    private void Start()
    {
        transform.SetParent(GameObject.FindObjectOfType<Canvas>().transform);
    }
    void Update () {
        if(DontShowWhenBlocked)
        {
            if (anchorGo)
            {
                if (CanBeSeenByCamera(anchorGo))
                {
                    // Aims at the player's position raised by the controller height less 0.2.
                    Vector3 target = RoomMultiplayerMenu.instance.Player.transform.position + new Vector3(0, (RoomMultiplayerMenu.instance.Player.GetComponent<CharacterController>().height - 0.2f), 0);
                    RaycastHit rh;
                    // The ray has no length limit, so the first collider between the anchor point
                    // and the player decides visibility.
                    Physics.Raycast(anchorGo.transform.position + offset, target - (anchorGo.transform.position + offset), out rh);
                    if (rh.collider)
                    {
                        // Compared on the root, so a hit on any child collider of the player
                        // counts.
                        if (rh.collider.transform.root.CompareTag("Player"))
                        {
                            gameObject.GetComponent<CanvasRenderer>().SetAlpha(255f);
                            // The screen position updates only while the element is visible, so a
                            // hidden element keeps its last position.
                            transform.position = Camera.main.WorldToScreenPoint(anchorGo.transform.position + offset);
                            for (int i = 0; i < transform.childCount; i++)
                            {
                                transform.GetChild(i).gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
                            for (int i = 0; i < transform.childCount; i++)
                            {
                                transform.GetChild(i).gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            transform.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                Destroy(gameObject); //no anchor, no floating text.
            }
        }
        else
        {
            if (anchorGo)
            {
                if (CanBeSeenByCamera(anchorGo))
                {
                    gameObject.GetComponent<CanvasRenderer>().SetAlpha(255f);
                    transform.position = Camera.main.WorldToScreenPoint(anchorGo.transform.position + offset);
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
                else
                {
                    gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                Destroy(gameObject); //no anchor, no floating text.
            }
        }
	}

    /// <summary>
    /// Tests the frustum only: true when the object's Collider bounds overlap the main camera's
    /// view volume, and false without a main camera or a Collider. Objects behind walls still pass.
    /// </summary>
    public bool CanBeSeenByCamera(GameObject obj)
    {
        if (Camera.main == null) { return false; }
        var planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        if (obj.GetComponent<Collider>() == null)
            return false;
        if (GeometryUtility.TestPlanesAABB(planes, obj.GetComponent<Collider>().bounds))
            return true;
        return false;
    }
}
