/*
 * Sinks a ship once its death is triggered. StartSinking picks at random which side it rolls to
 * and whether bow or stern dips, and records the starting height. Each frame afterwards, SinkSides
 * rolls the ship toward 180 degrees while lowering it slowly, then drops it faster once a random
 * roll threshold is passed. CheckShipDepth then calls Complete once the ship is deep enough. The
 * root Ship, found a frame after start, supplies the size that scales the fast sink and the depth;
 * a size of 0 counts as 100.
 */
using UnityEngine;

/// <summary>
/// Sink the thing
/// </summary>
public class ShipDeath : Death
{
    public float SinkSpeed = 1.0f;

    private float rotationSpeed = 5.0f;
    private float currentForwardBank = 10;
    private float desiredSideBank = -170.0f;
    private float currentSideBank;
    private bool rotate = true;

    [HideInInspector]
    public bool isSubmerged;

    private Transform Ship;


    private bool startSink = false;

    private float sinkWhenReachedRotation;
    private float shipYside;
    private float shipYfrontandBack;    
    /// <summary>
    /// 1 is left side
    /// 2 is right side
    /// </summary>
    private int SinkOnSide;

    /// <summary>
    /// 1 is back
    /// 2 is front
    /// 0 is perpendicular to the waterline
    /// </summary>
    private int SinkForwardsOrBackwards;
    private float sinkSide;
    private float startY;

    private bool complete;
    private Ship shipRoot;
    private float shipSize;

    /// <summary>
    /// Waits one frame before looking up the root Ship; until then SinkSides and CheckShipDepth do
    /// nothing.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        yield return null;
        if (shipRoot == null)
        {
            shipRoot = transform.root.GetComponent<Ship>();
        }
    }


    void Update()
    {
        if (startSink)
        {
            SinkSides();
            CheckShipDepth();
        }
    }

    protected override void DoDeath()
    {
        StartSinking();
    }

    public void StartSinking()
    {
        complete = false;
        // Only the first call starts a sink; later calls just reset complete.
        if (!startSink)
        {
            Ship = transform;
            SinkShip();
        }
    }

    private void SinkShip()
    {
        // Integer Random.Range excludes the upper bound: the side is 1 or 2 and the forward mode
        // 0, 1 or 2.
        SinkOnSide = Random.Range(1, 3);
        SinkForwardsOrBackwards = Random.Range(0, 3);

        switch (SinkOnSide)
        {
            case 1:
                desiredSideBank = -180f;
                if (SinkForwardsOrBackwards != 0)
                {
                    // With a bow or stern dip the roll ends earlier, at 80 to 109 degrees, turning
                    // at 5 to 10 degrees per second; a level sink waits for 100 to 129 degrees at
                    // 5 to 7.
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);
                    if (SinkForwardsOrBackwards == 1)
                    {
                        // Sign of the pitch: negative for mode 1, positive for mode 2.
                        sinkSide = -0.2f;
                    }
                    else
                    {
                        sinkSide = 0.2f;
                    }
                }
                else
                {
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }
                startSink = true;
                break;

            case 2:
                desiredSideBank = 180f;
                if (SinkForwardsOrBackwards != 0)
                {
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);
                    if (SinkForwardsOrBackwards == 1)
                    {
                        sinkSide = -0.2f;
                    }
                    else
                    {
                        sinkSide = 0.2f;
                    }
                }
                else
                {
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }
                startSink = true;
                break;
        }
        startY = Ship.position.y;
    }

    private void SinkSides()
    {
        if (Ship == null || shipRoot == null)
        {
            return;
        }
        var startAngle = 0f;

        var sideBank = Ship.localEulerAngles.z;
        // Maps the z angle into -180 to 180, e.g. 350 becomes -10, so the threshold test can rely
        // on signs.
        sideBank = sideBank > 180 ? sideBank - 360 : sideBank;

        if (rotate)
        {
            if (SinkOnSide == 1)
            {
                if (desiredSideBank != currentSideBank)
                {
                    // currentSideBank, not the transform, is the roll source; it is written to the
                    // z angle at the end.
                    currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
                }
            }

            if (SinkOnSide == 2)
            {
                if (desiredSideBank != currentSideBank)
                {
                    currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
                }
            }
        }

        if (rotate == true && SinkForwardsOrBackwards != 0)
        {

            // Example: sinkSide 0.2 and rotationSpeed 8 give 0.16 × deltaTime, multiplied by
            // currentForwardBank 10 below, i.e. 1.6 degrees of pitch per second.
            startAngle = (sinkSide * rotationSpeed) / 10 * Time.deltaTime; ;
            // Only updated while rolling; after the roll stops the field keeps its last value and
            // still lowers the ship each frame.
            shipYfrontandBack = Time.deltaTime * SinkSpeed / 5;
        }

        // Side 1 rolls to negative angles, side 2 to positive; once the threshold is passed the
        // roll stops for good.
        if ((SinkOnSide == 1 && sideBank < -sinkWhenReachedRotation && sideBank < 0) || (SinkOnSide == 2 && sideBank > sinkWhenReachedRotation))
        {
            rotate = false;
            // Fast phase: SinkSpeed × size / 20 per second, e.g. 5 units per second for size 100
            // at SinkSpeed 1, against SinkSpeed / 20 before.
            shipYside = Time.deltaTime * SinkSpeed * ((shipRoot.ShipSize == 0 ? 100 : shipRoot.ShipSize) / 20f);
            if (SinkForwardsOrBackwards == 1)
            {
                sinkSide = -0.3f;
            }
            else if (SinkForwardsOrBackwards == 2)
            {
                sinkSide = 0.3f;
            }
        }
        else
        {
            shipYside = Time.deltaTime * SinkSpeed / 20;
        }

        Ship.position = new Vector3(Ship.position.x, Ship.position.y - shipYside - shipYfrontandBack, Ship.position.z);
        Ship.localEulerAngles = new Vector3(transform.localEulerAngles.x - startAngle * currentForwardBank, transform.localEulerAngles.y, currentSideBank);
    }

    void CheckShipDepth()
    {
        if (Ship == null || shipRoot == null) return;

        shipSize = shipRoot.ShipSize;

        if (shipSize == 0)
        {
            shipSize = 100;
        }
        if (!isSubmerged)
        {
            // Submerged once more than 1.2 sizes below the start height, e.g. 120 units for size
            // 100; isSubmerged keeps Complete to a single call.
            if (Ship.position.y < startY + (-shipSize + -shipSize / 5))
            {
                isSubmerged = true;
                Complete();
            }
        }
    }
}
