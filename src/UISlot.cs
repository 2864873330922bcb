using UnityEngine;

/// <summary>
/// Has no behaviour; empty Start and Update methods only.
/// </summary>
public class UISlot : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
