/*
 * Steps through numbers as a menu choice. The current entry is shown in text and written to
 * RoomMultiplayerMenu.instance.maxAi on Awake, on every enable and on each step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListHandlerMaxAi : MonoBehaviour
{
    public Text text;
    public int[] numbers;
    public int startIndex = -1;
    private int index;
    private void Awake()
    {
        // -1 leaves index at 0, so the first entry is shown.
        if (startIndex == -1)
        {
            if (numbers.Length > 0)
            {
                text.text = numbers[0].ToString();
            }
            else
            {
                text.text = "";
            }
        }
        else
        {
            index = startIndex;
            text.text = numbers[index].ToString();
        }
        RoomMultiplayerMenu.instance.maxAi = numbers[index];
    }
    /// <summary>
    /// Sending the value again on enable keeps maxAi in step with the shown entry when the menu
    /// reopens.
    /// </summary>
    private void OnEnable()
    {
        RoomMultiplayerMenu.instance.maxAi = numbers[index];
    }
    public void Next()
    {
        // Next stops at the last entry and Previous stops at the first, so index stays in range.
        if (index != numbers.Length -1)
        {
            index += 1;
            text.text = numbers[index].ToString();
            RoomMultiplayerMenu.instance.maxAi = numbers[index];
        }
    }
    public void Previous()
    {
        if (index != 0 && index != numbers.Length)
        {
            index -= 1;
            text.text = numbers[index].ToString();
            RoomMultiplayerMenu.instance.maxAi = numbers[index];
        }
    }
}
