/*
 * Makes its box collider a trigger. It shows WorldEdgeObj when a collider enters and hides it when
 * one exits. While a collider stays inside, WorldEdgeObj is placed by
 * Math3D.ProjectPointOnLineClamp using the collider's position and a segment along the box's local
 * z axis.
 */
using UnityEngine;

//WorldEdge class is used to clamp the water plane the player has to stay within

[RequireComponent(typeof(BoxCollider))]
public class WorldEdge : MonoBehaviour
{
    public float PlaneLengte;
    public GameObject WorldEdgeObj;

    protected BoxCollider _boxCollider;
    /// <summary>
    /// The lazy lookup lets GetPoints work in OnDrawGizmos in the editor, where Awake may not have
    /// run.
    /// </summary>
    public BoxCollider BoxCollider
    {
        get
        {
            if (_boxCollider == null)
            {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    protected virtual void Awake()
    {
        BoxCollider.isTrigger = true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (WorldEdgeObj != null)
        {
            WorldEdgeObj.SetActive(true);
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (WorldEdgeObj != null)
        {
            WorldEdgeObj.SetActive(false);
        }
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        Vector3 pointOnLine, pointOnSurface;
        GetPoints(out pointOnLine, out pointOnSurface);
        
        if (WorldEdgeObj != null)
        {
            WorldEdgeObj.transform.position = Math3D.ProjectPointOnLineClamp(pointOnLine, pointOnSurface, other.transform.position);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        Vector3 pointOnLine, pointOnSurface;
        GetPoints(out pointOnLine, out pointOnSurface);

        Gizmos.DrawLine(pointOnLine, pointOnSurface);
    }

    protected void GetPoints(out Vector3 pointOnLine, out Vector3 pointOnSurface)
    {
        float halfPlaneLengte = PlaneLengte * 0.5f;
        float half = BoxCollider.size.z * 0.5f;

        // With a box size z of 10 and PlaneLengte 4, the segment runs from local z 3 to -3, each
        // end pulled in by half of PlaneLengte.
        pointOnLine = transform.TransformPoint(new Vector3(0, 0, half - halfPlaneLengte));
        pointOnSurface = transform.TransformPoint(new Vector3(0, 0, -half + halfPlaneLengte));
    }
}
