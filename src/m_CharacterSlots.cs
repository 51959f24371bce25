/*
 * Rebuilds three team panels of character buttons from prefabs loaded out of Resources, marking
 * each one equipped, unequipped or locked from saved preference keys. refresh stops any build
 * under way and starts refreshCor, which clears the panels, gathers the character components, then
 * creates and wires one button per character, yielding a frame between steps while loadingPan is
 * shown. A button click unlocks and equips its character through m_PrefsHandler and calls refresh
 * again, so the panels are redrawn from the stored keys rather than patched in place. OnEnable
 * starts a build each time the object becomes active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class m_CharacterSlots : MonoBehaviour
{

    public GameObject team1_content;
    public GameObject team2_content;
    public GameObject team3_content;
    [Space]
    public GameObject team_prefab;
    [Space]
    public GameObject loadingPan;

    /// <summary>
    /// Holds the build in progress so refresh can stop it before starting another.
    /// </summary>
    IEnumerator building;

    public void refresh()
    {
        // A rebuild still running is stopped, so two never fill the panels together.
        if (building != null)
            StopCoroutine(building);
        building = refreshCor();
        StartCoroutine(building);
    }

    IEnumerator refreshCor()
    {
        // Waits one frame first, so refresh returns before any panel is touched.
        yield return null;

        loadingPan.SetActive(true);


        //Destroy all children
        foreach (Transform child in team1_content.transform)
        {
            // Destroy takes effect at the end of the frame, so removing children inside this loop
            // does not disturb the iteration.
            Destroy(child.gameObject);
        }

        foreach (Transform child in team2_content.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in team3_content.transform)
        {
            Destroy(child.gameObject);
        }


        //Get Characters
        GameObject[] resGOs = Resources.LoadAll<GameObject>("Characters/Team1");
        // Every prefab in a team's folder is loaded; an empty or absent folder yields an empty
        // array and leaves that panel empty.
        GameObject[] resGOs2 = Resources.LoadAll<GameObject>("Characters/Team2");
        GameObject[] resGOs3 = Resources.LoadAll<GameObject>("Characters/Team3");
        List<m_CharacterData> inputs1 = new List<m_CharacterData>();
        List<m_CharacterData> inputs2 = new List<m_CharacterData>();
        List<m_CharacterData> inputs3 = new List<m_CharacterData>();


        foreach (var item in resGOs)
        {
            // The component may sit on the root or on a child; prefabs without it are skipped, and
            // so is one whose component object is named Example.
            m_CharacterData characterData = item.GetComponentInChildren<m_CharacterData>();

            if (characterData)
            {
                if(characterData.gameObject.name != "Example")
                {
                    inputs1.Add(characterData);
                }
            }

            // One frame per loaded prefab, so a folder of 12 prefabs takes 12 frames to scan.
            yield return null;
        }

        foreach (var item in resGOs2)
        {
            m_CharacterData characterData = item.GetComponentInChildren<m_CharacterData>();

            if (characterData)
            {
                if (characterData.gameObject.name != "Example")
                {
                    inputs2.Add(characterData);
                }
            }

            yield return null;
        }

        foreach (var item in resGOs3)
        {
            m_CharacterData characterData = item.GetComponentInChildren<m_CharacterData>();

            if (characterData)
            {
                if (characterData.gameObject.name != "Example")
                {
                    inputs3.Add(characterData);
                }
            }

            yield return null;
        }


        // Reused by all three button loops; each iteration reassigns them before use.
        Button characterButton;
        Text buttonText;
        GameObject isSelected;

        foreach (m_CharacterData input in inputs1)
        {
            // The prefab is expected to carry a Button on its root, the icon Image on child 0, the
            // selection marker on child 2, and a Text somewhere below.
            characterButton = Instantiate(team_prefab, team1_content.transform).GetComponent<Button>();
            buttonText = characterButton.gameObject.GetComponentInChildren<Text>();
            characterButton.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = input.Icon;
            isSelected = characterButton.transform.GetChild(2).gameObject;

            // Key "Char1: <name>" set to 1 means unlocked for team 1, and Player1 holds the
            // equipped name: for Knight with Char1: Knight = 1 and Player1 = Knight the button
            // reads Equipped with its marker on. Locked characters keep the prefab's own text.
            if(m_PrefsHandler.GetInt("Char1: " + input.gameObject.name, 0) == 1)
            {
                // The default value matches only a character literally named Player1.
                if(m_PrefsHandler.GetString("Player1", "Player1") == input.gameObject.name)
                {
                    Debug.Log("Equals");
                    isSelected.SetActive(true);
                    buttonText.text = "Equipped";
                }
                else
                {
                    Debug.Log("dont equal");
                    isSelected.SetActive(false);
                    buttonText.text = "Unequipped";
                }
            }
            else
            {
                isSelected.SetActive(false);
            }

            yield return null;

            // Only listeners added from script are cleared; ones set in the prefab's inspector
            // stay.
            characterButton.onClick.RemoveAllListeners();
            // Each foreach iteration gets its own input variable, so every lambda equips the
            // character its button was built for.
            characterButton.onClick.AddListener(() => {
                // A locked character is unlocked and equipped in one click; an unlocked one is
                // only equipped, replacing the previous Player1 value.
                if (m_PrefsHandler.GetInt("Char1: " + input.gameObject.name, 0) == 1)
                {
                    m_PrefsHandler.SetString("Player1", input.gameObject.name);
                }
                else
                {
                    m_PrefsHandler.SetInt("Char1: " + input.gameObject.name, 1);
                    m_PrefsHandler.SetString("Player1", input.gameObject.name);
                }

                // refresh stops this build if it is still running and starts a new one.
                refresh();
            });

            yield return null;
        }

        // Team 2 repeats the same steps with the Char2 and Player2 keys.
        foreach (m_CharacterData input in inputs2)
        {
            characterButton = Instantiate(team_prefab, team2_content.transform).GetComponent<Button>();
            buttonText = characterButton.gameObject.GetComponentInChildren<Text>();
            characterButton.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = input.Icon;
            isSelected = characterButton.transform.GetChild(2).gameObject;

            if (m_PrefsHandler.GetInt("Char2: " + input.gameObject.name, 0) == 1)
            {
                if (m_PrefsHandler.GetString("Player2", "Player2") == input.gameObject.name)
                {
                    isSelected.SetActive(true);
                    buttonText.text = "Equipped";
                }
                else
                {
                    isSelected.SetActive(false);
                    buttonText.text = "Unequipped";
                }
            }
            else
            {
                isSelected.SetActive(false);
            }

            yield return null;

            characterButton.onClick.RemoveAllListeners();
            characterButton.onClick.AddListener(() => {
                if (m_PrefsHandler.GetInt("Char2: " + input.gameObject.name, 0) == 1)
                {
                    m_PrefsHandler.SetString("Player2", input.gameObject.name);
                }
                else
                {
                    m_PrefsHandler.SetInt("Char2: " + input.gameObject.name, 1);
                    m_PrefsHandler.SetString("Player2", input.gameObject.name);
                }

                refresh();
            });

            yield return null;
        }

        // Team 3 repeats the same steps with the Char3 and Player3 keys.
        foreach (m_CharacterData input in inputs3)
        {
            characterButton = Instantiate(team_prefab, team3_content.transform).GetComponent<Button>();
            buttonText = characterButton.gameObject.GetComponentInChildren<Text>();
            characterButton.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = input.Icon;
            isSelected = characterButton.transform.GetChild(2).gameObject;

            if (m_PrefsHandler.GetInt("Char3: " + input.gameObject.name, 0) == 1)
            {
                if (m_PrefsHandler.GetString("Player3", "Player3") == input.gameObject.name)
                {
                    isSelected.SetActive(true);
                    buttonText.text = "Equipped";
                }
                else
                {
                    isSelected.SetActive(false);
                    buttonText.text = "Unequipped";
                }
            }
            else
            {
                isSelected.SetActive(false);
            }

            yield return null;

            characterButton.onClick.RemoveAllListeners();
            characterButton.onClick.AddListener(() => {
                if (m_PrefsHandler.GetInt("Char3: " + input.gameObject.name, 0) == 1)
                {
                    m_PrefsHandler.SetString("Player3", input.gameObject.name);
                }
                else
                {
                    m_PrefsHandler.SetInt("Char3: " + input.gameObject.name, 1);
                    m_PrefsHandler.SetString("Player3", input.gameObject.name);
                }

                refresh();
            });

            yield return null;
        }

        // Reached only when a build runs to the end; a stopped build leaves the panel to the build
        // that replaced it.
        loadingPan.SetActive(false);
    }

    /// <summary>
    /// Each activation rebuilds the panels, picking up any keys changed while the object was
    /// inactive.
    /// </summary>
    private void OnEnable()
    {
        refresh();
    }
}
