/*
 * Hangs a physics rope with an anchor from a ship. Start places an anchor point at the pose stored
 * in the ship's data. Pressing O builds a chain of jointed parts hanging straight down from that
 * point, and pressing P moves every joint's anchor further down. Each frame the LineRenderer's
 * points follow the parts, so the rope is drawn along them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Anchor : MonoBehaviour
{
	public GameObject AnchorPointPrefab;
	public GameObject AnchorPrefab;
	public GameObject JointPrefab;
	private GameObject anchor;
	private LineRenderer lr;
	private ShipDataObject shipData;
	private bool extendRopeRequested;
	private bool ropeIsCreated;
	private bool anchorIsStuck;
	private Vector3 anchorStayPostion;

	/// <summary>
	/// Number of rope parts, counting the anchor at the end; CreateRope also uses it as the
	/// LineRenderer's point count.
	/// </summary>
	public int RopePartAmount = 5;

	public float StartRopeSize = 0.5f;
	public float MaxRopeSize = 5.0f;
	public float AnchorTargetDepth = -20f;
	public float MaxRopeDistance = 5f;

	/// <summary>
	/// Parallel with RopeTransforms: index i in both is the same part, ordered from the part joined
	/// to the anchor point down to the anchor.
	/// </summary>
	private List<ConfigurableJoint> RopeParts = new List<ConfigurableJoint>();
	private List<Transform> RopeTransforms = new List<Transform>();

	public List<float> RopeDistance = new List<float>();
	public List<Vector3> RopePositions = new List<Vector3>();


	// Use this for initialization
	private void Start()
	{
		shipData = GetComponentInChildren<ShipObject>().ShipData;

		anchor = Instantiate(AnchorPointPrefab, transform);
		anchor.transform.localPosition = shipData.Anchor.Position;
		anchor.transform.localRotation = shipData.Anchor.Rotation;
		lr = anchor.GetComponent<LineRenderer>();
	}

	// Update is called once per frame
	private void Update()
	{
	    // Reads RopeTransforms by point index, relying on CreateRope having set positionCount to
	    // the number of parts.
	    if (lr.positionCount > 0)
	    {
	        for (int i = 0; i < lr.positionCount; i++)
	        {
                lr.SetPosition(i, RopeTransforms[i].position);
	        }
	    }

        if (Input.GetKeyDown(KeyCode.O))
        {
            CreateRope();
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            extendRopeRequested = true;
        }

        // ExtendRope clears the request first, so one press of P runs it once.
        if(extendRopeRequested)
        {
            ExtendRope();
        }

        if (ropeIsCreated)
        {
            AnchorDepthCheck();
        }
	}

	private void CreateRope()
	{
		Vector3 pos = anchor.transform.position;

		// Rebuilding destroys the old parts and empties both lists first, so pressing O again
		// replaces the rope instead of adding to it.
		foreach (Transform oldPart in RopeTransforms)
			Destroy(oldPart.gameObject);
		RopeParts.Clear();
		RopeTransforms.Clear();

		for (int i = 0; i < RopePartAmount; i++)
		{
            GameObject ropePoint;
		    // Parts are stacked StartRopeSize apart under the anchor point: with 5 parts and 0.5
		    // they sit 0, 0.5, 1, 1.5 and 2 units down, and the last one is the anchor prefab.
		    if (i == RopePartAmount - 1)
		    {
                 ropePoint = Instantiate(AnchorPrefab,
                     new Vector3(pos.x, pos.y - i * StartRopeSize, pos.z), Quaternion.identity, anchor.transform);

            }
		    else
		    {
		        ropePoint = Instantiate(JointPrefab, new Vector3(pos.x, pos.y - i * StartRopeSize, pos.z),
		            Quaternion.identity, anchor.transform);

                if (i == 0)// if it is first point give it kinematic
                {
                    ropePoint.GetComponent<Rigidbody>().isKinematic = true;
                }

            }
		    ropePoint.layer = 16;

            ConfigurableJoint joint = ropePoint.GetComponent<ConfigurableJoint>();
            RopeParts.Add(joint);
            RopeTransforms.Add(ropePoint.transform);

			// The first part is jointed to the anchor point's rigidbody and each later part to the
			// one above it, forming a chain.
			if (i == 0)
				joint.connectedBody = anchor.GetComponent<Rigidbody>();
			else
				joint.connectedBody = RopeParts[i - 1].GetComponent<Rigidbody>();

            
        }

		lr.positionCount = RopePartAmount;
		ropeIsCreated = true;
	}

    private void AnchorDepthCheck()
    {

    }

	private void CheckRopeSize()
	{
		float maxLength = MaxRopeDistance;
	    
	    // Records each segment's length and, while that length is within MaxRopeDistance, the
	    // upper part's position; on the first pass the lists are simply filled. The second loop
	    // then moves the lower part of any overlong segment back to that saved position.
	    for (int i = 0; i < RopePartAmount - 1; i++)
	    {
	        float distance = Vector3.Distance(RopeTransforms[i].position, RopeTransforms[i + 1].position);
	        if (RopeDistance.Count > i)
	        {
	            RopeDistance[i] = distance;
	            if (distance <= maxLength)
	            {
	                RopePositions[i] = RopeTransforms[i].position;
	            }

	        }
	        else
	        {
	            RopeDistance.Add(distance);
	            RopePositions.Add(RopeTransforms[i].position);
	        }

	    }

	    for (int i = 0; i < RopeDistance.Count - 1; i++)
	    {
	        if (RopeDistance[i] >= maxLength)
	        {
	            RopeTransforms[i + 1].position = RopePositions[i];
	        }
	    }
	}

	private void ExtendRope()
	{
	    extendRopeRequested = false;
	    // Does nothing before a rope exists.
	    if (RopeParts.Count == 0)
	        return;
	    float distance = MaxRopeSize - StartRopeSize;
		// Sets each joint's anchor to the world point MaxRopeSize straight below its own part.
		for (int i = 0; i < RopePartAmount; i++)
		{
            // ConfigurableJoint.anchor is in local space, so world positions are converted into it
            // here.
            RopeParts[i].anchor = RopeTransforms[i].InverseTransformPoint(new Vector3(RopeTransforms[i].position.x,
                RopeTransforms[i].position.y - MaxRopeSize,
                RopeTransforms[i].position.z));
		}
	}
}
