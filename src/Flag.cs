/*
 * Puts a flag texture on a ship's flag renderer. Enemy ships get their faction's flag, and other
 * ships get the flag id saved in their stats. The owning CharacterShip is found in Awake, and
 * SetFlag runs at Start, on enable, and whenever that ship's stats change.
 */
using UnityEngine;
using WelbeVel;

public class Flag : MonoBehaviour
{
    public Renderer rend;
    protected CharacterShip characterShip;

    public Material mat;

    public Texture Default;

    private Texture newFlag;
    private FactionFlagName factionFlag;

    protected virtual void Awake()
    {
        // Replaces any value set in the inspector with the SkinnedMeshRenderer on this object.
        rend = GetComponent<SkinnedMeshRenderer>();

        // Search order is the root, then the parents, then this object.
        characterShip = base.transform.root.GetComponent<CharacterShip>();
        if (characterShip == null)
        {
            characterShip = GetComponentInParent<CharacterShip>();
        }

        if (characterShip == null)
        {
            characterShip = GetComponent<CharacterShip>();
        }
    }

    protected virtual void Start()
    {
        SetFlag();
    }

    protected void OnEnable()
    {
        // Awake has already run, so characterShip is known here; without one, nothing is
        // subscribed.
        if (characterShip != null)
        {
            characterShip.OnShipStatsChanged += SetFlag;
            SetFlag();
        }
    }

    protected virtual void OnDisable()
    {
        if (characterShip != null)
        {
            characterShip.OnShipStatsChanged -= SetFlag;
        }
    }

    public virtual void SetFlag()
    {
        if (characterShip != null && characterShip is Enemy)
        {
            SetEnemyFlag(characterShip.Faction);
        }
        else if (characterShip != null)
        {
            string id = characterShip.ShipSaveStats.FlagId;

            // A "Default" or empty id uses the Default texture; an unknown id leaves mat's texture
            // as it was.
            if (id == "Default" || string.IsNullOrEmpty(id))
            {
                mat.mainTexture = Default;
            }
            else
            {
                Database.Flag flag = Singleton<Database>.Instance.GetFlag(id);
                if (flag != null)
                {
                    mat.mainTexture = flag.Texture;
                }
            }
            rend.material = mat;
        }
    }

    public virtual void SetEnemyFlag(FactionType faction)
    {
        int flagName = (int)faction;

        // Cast by number, so FactionFlagName must stay in the same order as FactionType; the enum
        // name, such as Spain, becomes the flag id.
        factionFlag = (FactionFlagName)flagName;

        string id = factionFlag.ToString();

        if (id == "Default" || string.IsNullOrEmpty(id))
        {
            mat.mainTexture = Default;
        }
        else
        {
            Database.Flag flag = Singleton<Database>.Instance.GetFlag(id);
            if (flag != null)
            {
                mat.mainTexture = flag.Texture;
                newFlag = flag.Texture;
            }
        }
        rend.material = mat;
        // Reading rend.material returns the renderer's own instance, so this texture applies to
        // this renderer only. newFlag holds the texture from the last lookup that found a flag.
        rend.material.mainTexture = newFlag;
    }

    enum FactionFlagName
    {
        None,
        Pirate,
        Spain,
        Portugal,
        Netherlands,
        UnitedKingdom,
        France,
        COUNT
    }
}
