using UnityEngine;
/// <summary>
/// Used by Cloth flag, set Acceleration to reflect position on it's parent object.
/// </summary>
public class FlagDirection : MonoBehaviour 
{
    /// <summary>
    /// Initial acceleration on start.
    /// </summary>
    private Vector3 baseAcceleration;

    /// <summary>
    /// Random acceleration on start.
    /// </summary>
    private Vector3 baseRandomAcceleration;

    /// <summary>
    /// This cloth.
    /// </summary>
    private Cloth flag;

    /// <summary>
    /// Awake, cache components.
    /// </summary>
	void Awake () 
    {
        // Requires a Cloth on this object; Awake throws without one.
        flag = this.GetComponent<Cloth>();
        this.baseAcceleration = flag.externalAcceleration;
        this.baseRandomAcceleration = flag.randomAcceleration;
	}

    /// <summary>
    /// OnEnable enable flag.
    /// </summary>
    void OnEnable()
    {
        flag.enabled = true;
    }

    /// <summary>
    /// OnDisable disable flag.
    /// </summary>
    void OnDisable()
    {
        flag.enabled = false;
    }

    /// <summary>
    /// Update rotate to match the root's euler angles.
    /// </summary>
    void Update()
    {
        // The base accelerations are rotated by the root's heading so wind keeps its direction
        // relative to the ship as it turns.
        flag.externalAcceleration = Quaternion.Euler(this.transform.root.eulerAngles) * this.baseAcceleration;
        flag.randomAcceleration = Quaternion.Euler (this.transform.root.eulerAngles) * this.baseRandomAcceleration;
    }
}
