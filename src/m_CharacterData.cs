/*
 * Carries one character's icon sprite, shown on its selection button.
 */
using UnityEngine;

public class m_CharacterData : MonoBehaviour
{
    [Header("Character")]
    public Sprite Icon;
}
