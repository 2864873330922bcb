/*
 * Positions a floating status element over a remote ship and feeds it health changes. Initialize
 * binds it to a ship transform and that ship's Health. Each hit then reports current health as a
 * fraction of start health to the Status base. Every physics step projects the ship position plus
 * verticaloffset into screen space and shrinks the element as the camera gets farther away. The
 * local player's element is never moved. Awake takes the camera from the GameCamera in the scene,
 * so one must exist when this object wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;
using DaldeRio.Networking;

public class NetworkPlayerStatus : Status
{
    private Transform player;
    private Health health;
    private bool localPlayer;


    private RectTransform thisRect;
    private Camera curCam;


    public Vector3 verticaloffset = new Vector3(0, -5, 0);

    private Vector3 pos;
    private Vector3 screenPos = Vector3.zero;
    private Vector3 localScale = Vector3.one;

    private bool isVisible = true;

    protected override void Awake()
    {
        base.Awake();
        thisRect = GetComponent<RectTransform>();
        curCam = FindObjectOfType<GameCamera>().GetComponentInChildren<Camera>();
    }

    public void Initialize(Transform _player, bool _localPlayer)
    {
        this.player = _player;
        health = _player.GetComponent<Health>();
        this.localPlayer = _localPlayer;
        // The handler added here is removed in OnDestroy whenever health was set.
        health.OnHit += Health_OnHit;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (health != null)
        {
            health.OnHit -= Health_OnHit;
        }
    }
    
    private void Health_OnHit()
    {
        HealthChanged(health.CurrentHealth / health.StartHealth);
    }

    private void FixedUpdate()
    {
        if(localPlayer || player == null)
        {
            return;
        }
              
        pos = curCam.WorldToScreenPoint(player.position + verticaloffset);        
        // Only x and y are copied, so screenPos keeps z at 0.
        screenPos.x = pos.x;
        screenPos.y = pos.y;

        thisRect.position = screenPos;

        var dist = Vector3.Distance(curCam.transform.localPosition, player.localPosition);

        // Scale falls linearly from 1 to a floor of 0.4, reached at distance 45; for example, dist
        // 30 gives 30/75 = 0.4, so the scale is 0.6.
        var scale = 1 - Mathf.Clamp(dist / 75, 0, .6f);

        localScale.x = scale;
        localScale.y = scale;

        thisRect.localScale = localScale;
    }

    public void OnTargetVisibilityChanged(bool state)
    {
        gameObject.SetActive(state);
    }
}
