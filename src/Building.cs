using I2.Loc;
using System.Collections;
using UnityEngine;
using WelbeVel.Hub;

/// <summary>
/// This class is in charge of updating the building levels
/// </summary>
public class Building : MonoBehaviour
{
    [SerializeField, Header("Building")]
    protected GameObject[] buildings;

    /// <summary>
    /// The type of the building
    /// </summary>
    public BuildingType buildingType;

    /// <summary>
    /// Reference to the building menu base data
    /// </summary>
    public MenuBaseData menuData;

    public float buildingTimer = 0;

    protected int lastTime;

    /// <summary>
    /// Reference to the timer started int
    /// </summary>
    protected static int startBuildingTimer = 0;
    protected bool continueTimer = false;
    protected int oldLevel;
    protected bool timerRunning;
    /// <summary>
    /// Reference to the current building
    /// </summary>
    protected GameObject currentBuilding;

    protected long endTime;
    protected int curLevel = -1;

    #region MonoBehaviour Functions
    protected virtual void OnEnable()
    {
        HubEvents.OnBuildingUpdated += UpgradeBuilding;

        // The level is read once here so the first build and the later change check start from the
        // same value.
        oldLevel = this.menuData.GetLevel();

        // Check our current level and build the right building
        UpgradeBuilding(this.buildingType, this.menuData.GetLevel());
    }

    protected virtual void OnDisable()
    {
        HubEvents.OnBuildingUpdated -= UpgradeBuilding;
        timerRunning = false;
    }

    /// <summary>
    /// This function updates the building based on the input received
    /// </summary>
    /// <param name="currentLevel"></param>
    protected virtual void UpdateBuilding(int currentLevel)
    {
        // Skipping an unchanged level keeps the current instance instead of destroying and
        // rebuilding it on every event.
        if (curLevel == currentLevel)
        {
            return;
        }
        // We already have a building instanciated
        if (this.currentBuilding != null)
        {
            // Remove the old building
            GameObject.Destroy(this.currentBuilding);
        }

        // Build the new building
        GameObject newBuilding = Instantiate<GameObject>(buildings[currentLevel], this.transform);

        // Activate it
        newBuilding.SetActive(true);

        // Reset the position
        newBuilding.transform.localPosition = Vector3.zero;
        newBuilding.transform.localRotation = Quaternion.identity;
        // curLevel starts at -1 so the first call always builds.
        curLevel = currentLevel;

        // Reference it
        this.currentBuilding = newBuilding;
    }

    /// <summary>
    /// Polls the remaining build time once per second and finishes the upgrade when it reaches zero
    /// or below, so a zero on entry completes at once.
    /// </summary>
    protected virtual IEnumerator CheckTimer()
    {
        int seconds = this.menuData.GetBuildSecondsLeft();
        WaitForSeconds wfs = new WaitForSeconds(1);
        while (seconds > 0)
        {
            yield return wfs;
            seconds = menuData.GetBuildSecondsLeft();
        }
        menuData.UpgradeDone();
        timerRunning = false;
    }


    public virtual void UpgradeBuilding(BuildingType building, int currentLevel)
    {
        if (buildingType == building)
        {
            if (curLevel != currentLevel)
            {
                UpdateBuilding(currentLevel);
            }
            
            // A level buffer that differs from the saved level means an upgrade is pending, so the
            // countdown starts only once per pending upgrade.
            if (timerRunning == false && menuData.SaveData.LevelBuffer != menuData.SaveData.Level)
            {
                timerRunning = true;
                // Started by name so the matching StopCoroutine by name can cancel it.
                StartCoroutine("CheckTimer");
            }
            // When the buffer matches the level the upgrade has finished elsewhere, so a
            // still-running countdown is stopped.
            if (timerRunning == true && menuData.SaveData.LevelBuffer == menuData.SaveData.Level)
            {
                timerRunning = false;
                StopCoroutine("CheckTimer");
            }
        }
    }
    #endregion
}
