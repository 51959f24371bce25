using UnityEngine;

/// <summary>
/// Marks one of the player's hit colliders. A Bullet that hits a collider carrying this sends
/// ApplyDamage up to the player's PlayerDamage; hits elsewhere on the player do nothing.
/// </summary>
public class HitBox : MonoBehaviour {
}
