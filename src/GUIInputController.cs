using UnityEngine;

/// <summary>
/// Gui input controller. This class can be used to connect the controller to the terrain in the level upgrade scene.
/// Use "TurnOnByName" or "TurnOffByName" to turn on/turn off an object. "FindByName" can be used to return the object.
/// </summary>
public class GUIInputController : MonoBehaviour 
{
    /// <summary>
    /// The last instance to wake replaces this reference; it is never cleared on destroy.
    /// </summary>
    private static GUIInputController instance; /** The singleton instance.*/

    /** The transform.*/
    private Transform _transform;

    /// <summary>
    /// The 'Get' the singleton instance.
    /// </summary>
    public static GUIInputController Instance
    {
        get
        {
            return instance;
        }
    }

	/// <summary>
	/// The Awake.
	/// </summary>
	private void Awake() 
    {
        instance = this;
        _transform = transform;
	}

    /// <summary>
    /// Turns off a gameObject by a given name. The parent object to the gameObject remains intact.
    /// </summary>
    /// <returns>The off by name. Returns the object that is turned off.</returns>
    /// <param name="name">Name.</param>
    public Transform TurnOffByName(string name)
    {
        // Returns null when no descendant has the name, so callers must check the result.
        Transform go = _transform.FindDeepChild(name);
        if(go != null)
        {
            go.gameObject.SetActive(false);
            return go;
        }
        return null;
    }

    /// <summary>
    /// Turns on a game object by a given name. The parent object to the GameObject remains intact.
    /// </summary>
    /// <returns>The on by name. Returns the object that is turned on.</returns>
    /// <param name="name">Name.</param>
    public Transform TurnOnByName(string name)
    {
        Transform go = _transform.FindDeepChild(name);
        if (go != null)
        {
            go.gameObject.SetActive(true);
            return go;
        }
        return null;
    }

    /// <summary>
    /// Finds the object by a given name.
    /// </summary>
    /// <returns>The by name. Returns the found object.</returns>
    /// <param name="name">Name.</param>
    public Transform FindByName(string name)
    {        
        return _transform.FindDeepChild(name);        
    }
}
