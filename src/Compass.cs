/*
 * Points a UI needle at the current maze checkpoint, relative to where the player is facing. While
 * enabled, it listens through MissionMapEvents for checkpoint updates and for maze completion.
 * Start asks once for the current points. Every frame the needle is rotated toward the stored
 * checkpoint, and the player is found by tag the first time it is needed.
 */
using MissionMap;
using UnityEngine;
using DG.Tweening;

public class Compass : MonoBehaviour
{

    [SerializeField]
    private Transform needle;
    private Transform playerPos;
    private Transform currentCheckPoint;

    void Awake()
    {
    
    }

    private void OnEnable()
    {
        MissionMapEvents.OnMazeFinished += MazeFinished;
        MissionMapEvents.OnUpdateMazePoints += GetCheckPoint;
    }


    private void OnDisable()
    {
        MissionMapEvents.OnMazeFinished -= MazeFinished;
        MissionMapEvents.OnUpdateMazePoints -= GetCheckPoint;
    }

    // Use this for initialization
    void Start()
    {
        MissionMapEvents.RequestMazePoints(GetCheckPoint);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateNeedle();
    }

    /// <summary>
    /// Nothing turns until a checkpoint has arrived through GetCheckPoint.
    /// </summary>
    void UpdateNeedle()
    {
        if (currentCheckPoint == null)
        {
            return;
        }
        if (playerPos == null)
        {
            GetPlayer();
        }
        
        // Unsigned angle, 0 to 180 degrees, between the player's forward and the direction from
        // the player to the checkpoint.
        float angle = Vector3.Angle(-playerPos.forward, playerPos.position - currentCheckPoint.position);

        // Positive when the checkpoint lies to the player's left. A checkpoint straight left gives
        // +90 and one straight right gives -90; straight ahead or behind (dot 0) counts as
        // negative.
        float dir = GetAngleDirection();
        if (dir <= 0)
        {
            angle = -angle;
        }
        // A new one-second tween starts every frame, each aiming at the latest angle.
        needle.DORotate(new Vector3(0f, 0f, angle), 1f, RotateMode.Fast);
    }

    private float GetAngleDirection()
    {
        Vector3 cross = -playerPos.right;
        Vector3 dist = currentCheckPoint.position - playerPos.position;
        return Vector3.Dot(cross.normalized, dist.normalized);
    }

    void GetPlayer()
    {
        // Uses the root of the tagged object, so position and axes belong to the whole player.
        playerPos = GameObject.FindGameObjectWithTag("Player").transform.root;
    }

    void ResetNeedle()
    {
        needle.DORotate(new Vector3(0f, 0f, 0f), 2f, RotateMode.Fast);
    }

    void MazeFinished()
    {
        Debug.Log("YOU DID IT");
    }

    void GetCheckPoint(Transform point)
    {
        currentCheckPoint = point;
    }
}
