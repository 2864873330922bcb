using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    /// <summary>
    /// All the buildings in the game
    /// </summary>
    public Building[] buildings = new Building[7];
    private int lastSaveTime=0;

    #region MonoBehaviour Functions
    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }
    #endregion
}
