using UnityEngine;

/// <summary>
/// A land unit (fort, gun battery) that fights like an enemy ship: it carries the level, damage
/// and speed a mission gives it and is announced to the battle as an enemy, so the radar shows it
/// and its death counts as a kill.
/// </summary>
public class GroundEnemy : MonoBehaviour
{
    public int Level;
    public float Damage = 10f;
    public float Speed;
    public string Name;

    private void Start()
    {
        EventManager.RegisterEnemy(transform);
    }
}
