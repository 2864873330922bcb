/*
 * Shows a 3D ship or chest preview that turns with drag input from a touch panel. Start fills in
 * each SpinObject entry, either by switching on an object already set in the scene or by
 * instantiating the prefab for its IAP product under the rotation pivot, rescaling it and hiding
 * it. Show3DObject then activates only the entry matching a product. The first Show3DObject call
 * is only stored, and Start replays it if it came in before Start ran. Update leaves the pivot
 * alone until TweenComplete is called or a product has been shown. After that it either spins the
 * pivot freely or tilts it within a fixed angle, depending on the shown entry's DoSpin flag.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Analytics;
using WelbeVel.IAP.Products;
using BattleShip.IAP;


/// <summary>
/// Spins 3D objects based off Touch panel input. Used for Sale and ship screens.
/// </summary>
public class Spin3DObject : MonoBehaviour
{

    [SerializeField]
    private Transform rotationPivot;
    [SerializeField]
    private SpinObject[] spinObjects;
    [SerializeField]
    private DG.Tweening.DOTweenAnimation[] SpinTweens;
    [SerializeField]
    private TouchPanelUniform touchPanel;

    private bool tweenComplete = false;
    [SerializeField]
    private float rotationFactor = 1000f;
    [SerializeField]
    private float maxRotationSpeed = 1.0f;
    /// <summary>
    /// Half-range in degrees for the tilt used when the shown entry does not spin freely.
    /// </summary>
    private float maxAngleLocked = 80f;
    /// <summary>
    /// Negative, so the locked tilt turns against the drag direction.
    /// </summary>
    private float lockedRotationFactor = -5000f;
    private bool doSpin = false;
	
	public bool AlwaysSpin;
	public float SpinSpeed;

    private bool firstSpawn = true;
    private bool ShowStartProduct = false;
    private IAPProduct StartProduct;
    private bool ignoreTween = false;

    /// <summary>
    /// One preview entry. Object may be set in the scene; otherwise it is spawned from Product,
    /// which must be a ShipProduct when isShip is set or a TreasureChestProduct when isChest is
    /// set.
    /// </summary>
    [System.Serializable]
    class SpinObject
    {
        public IAPProduct Product;
        public bool isShip;
        public bool isChest;
        public GameObject Object;
        public bool DoSpin = true;
    }

    void Start()
    {       
            tweenComplete = false;
            doSpin = true;

        // Each pass overwrites tweenComplete and doSpin, so the values of the last entry are the
        // ones kept after the loop.
        for (int i = 0; i < spinObjects.Length; i++)
        {
            GameObject chestPrefab = null;
            bool chestPrefabWasActive = true;
            if (spinObjects[i].Object != null)
            {
                spinObjects[i].Object.SetActive(true);
            }
            else
            {
                // Spawns a ship or chest prefab
                if (spinObjects[i].isShip)
                {
                    ShipProduct shipProduct = (ShipProduct)spinObjects[i].Product;
                    spinObjects[i].Object = Database.Instance.GetShip(shipProduct.ShipName).Prefab;
                }
                else if (spinObjects[i].isChest)
                {                    
                    TreasureChestProduct chestProduct = (TreasureChestProduct)spinObjects[i].Product;
                    spinObjects[i].Object = Database.Instance.GetTresureChest(chestProduct.ChestName).Prefab;
                    // This temporarily deactivates the chest prefab asset, so the clone is created
                    // inactive; its state is restored after instantiation.
                    chestPrefab = spinObjects[i].Object;
                    chestPrefabWasActive = chestPrefab.activeSelf;
                    spinObjects[i].Object.SetActive(false);
                }
                // The clone is parented to the pivot, so rotating the pivot in Update turns it.
                GameObject tempSpin = Instantiate(spinObjects[i].Object, rotationPivot.position, Quaternion.identity, rotationPivot);
                if (chestPrefab != null)
                {
                    chestPrefab.SetActive(chestPrefabWasActive);
                }
                spinObjects[i].Object = tempSpin;
                // Moves the clone and all of its descendants to the UI_FX layer.
                ChangeLayers(tempSpin, "UI_FX");

                if (spinObjects[i].isShip)
                {
                    ShipInfo SC = spinObjects[i].Object.GetComponentInChildren<ShipInfo>();
                    float scale = SC.ShipSize;
                    // Larger ships are divided by larger numbers so they fit the view, e.g.
                    // ShipSize 45 gives 45/600 = 0.075 and ShipSize 25 gives 25/300 ≈ 0.083. A
                    // size of 10 or less is used as the scale unchanged.
                    if (scale > 30)
                    {
                        scale = scale/600;
                    }
                    else if (scale > 20)
                    {
                        scale = scale / 300;
                    }
                    else if (scale > 15)
                    {
                        scale = scale / 150;
                    }
                    else if (scale > 10)
                    {
                        scale = scale / 100;
                    }
                    tempSpin.transform.localScale = new Vector3(scale, scale, scale);
                }
                else if (spinObjects[i].isChest)
                {
                    spinObjects[i].Object.transform.localScale = new Vector3(10,10,10);
                }
                // Spawned previews start hidden until Show3DObject picks the one to display.
                tempSpin.SetActive(false);
            }

			// For each entry with DoSpin, every spin tween is rewound, paused and disabled.
			for(int j = 0; j < SpinTweens.Length; j++)
			{
				if(spinObjects[i].DoSpin)
				{
					SpinTweens[j].DORewind();
					SpinTweens[j].DOPause();
					SpinTweens[j].enabled = false;
				}
			}
			tweenComplete = !spinObjects[i].DoSpin;
			doSpin = spinObjects[i].DoSpin;
        }

            // Replays a product requested before Start ran; firstSpawn is already false, so this
            // call takes the display branch.
            if (ShowStartProduct)
            {
                Show3DObject(StartProduct);
                ShowStartProduct = false;
            }

    }

    // Sales Screen calls this and passes in the ship prodoct Id to spawn
    public void Show3DObject(IAPProduct ID)
    {
        
        if(firstSpawn)
        {
            StartProduct = ID;
            ShowStartProduct = true;
            firstSpawn = false;
        }
        else
        {
            // Setting ignoreTween lets Update run even though TweenComplete has not been called.
            ignoreTween = true;
            doSpin = true;

                for (int j = 0; j < SpinTweens.Length; j++)
                {
                    {
                        SpinTweens[j].DORewind();
                        SpinTweens[j].DOPause();
                        SpinTweens[j].enabled = false;
                    }
                }
                for (int i = 0; i < spinObjects.Length; i++)
                {
                    // Products are compared by reference. Only matches are activated, and doSpin
                    // takes the matching entry's flag.
                    if (spinObjects[i].Product == ID)
                    {
                        if (spinObjects[i].Object != null)
                        {
                            spinObjects[i].Object.SetActive(true);
                        }
                        doSpin = spinObjects[i].DoSpin;
                    }
                    else if (spinObjects[i].Object != null)
                    {
                        spinObjects[i].Object.SetActive(false);
                    }
                }   
        }
    }

    /// <summary>
    /// Called by spin tween and informs the object tween has completed and can be controlled.
    /// </summary>
    public void TweenComplete()
    {
        tweenComplete = true;
    }

    /// <summary>
    /// Resets the rotation of the spin objects.
    /// </summary>
    public void ResetRotation()
    {
        rotationPivot.localEulerAngles = new Vector3(0, 0, 0);
        touchPanel.ResetForce();
    }

    void Update()
    {

        // Stays idle until the intro tween reports completion or a product has been explicitly
        // shown.
        if (!tweenComplete && !ignoreTween)
        {
            return;
        }

        if (touchPanel == null)
        {
            return;
        }
        // Adds a constant per-frame turn; when doSpin is also set, the drag turn below is added in
        // the same frame.
        if (AlwaysSpin)
        {
            rotationPivot.localEulerAngles = new Vector3(10f, rotationPivot.localEulerAngles.y + SpinSpeed, 0) ;
        }
        if (doSpin)
        {
           
            // Squaring the force while keeping its sign makes small drags gentle, e.g. Force.x
            // 0.01 × 0.01 × 1000 = 0.1 degrees per frame, clamped to ±maxRotationSpeed.
            float force = Mathf.Clamp(touchPanel.Force.x * touchPanel.Force.x * Mathf.Sign(touchPanel.Force.x) * rotationFactor, -maxRotationSpeed, maxRotationSpeed);
                rotationPivot.localEulerAngles = new Vector3(10f, rotationPivot.localEulerAngles.y + force, 0);
        }
        else
        {
            // Sets an absolute angle rather than adding to it, e.g. Force.x 0.01 × -5000 = -50
            // degrees, clamped to ±80.
            rotationPivot.localEulerAngles = new Vector3(0f, Mathf.Clamp(touchPanel.Force.x * lockedRotationFactor, -maxAngleLocked, maxAngleLocked), 0);
        }

    }

    private void ChangeLayers(GameObject go, string name)
    {
        ChangeLayers(go, LayerMask.NameToLayer(name));
    }

    /// <summary>
    /// Recurses through the whole hierarchy, so every descendant gets the layer.
    /// </summary>
    private void ChangeLayers(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform go2 in go.transform)
        {
            ChangeLayers(go2.gameObject, layer);
        
        }
    }
}
