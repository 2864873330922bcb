/*
 * Builds a three-level LODGroup on lodObject from this object's child renderers at Start. It then
 * cycles forced LOD levels on a timer. The screen-height thresholds are 1f / (i + 1), so 1, 0.5
 * and 0.333, which decrease as each LODGroup requires.
 */
using WelbeVel;
using UnityEngine;
using GameSparks.Core;


public class LODGrouping : MonoBehaviour
{

    [SerializeField]    
    private GameObject lodObject;
    [SerializeField]
    private GameObject highResIsland;
    [SerializeField]
    private GameObject lowResIsland;
    private LODGroup lodGroup;
    private GameObject[] Islands;
    private float timer;

    void Start()
    {
        lodGroup = lodObject.GetComponent<LODGroup>();
        LOD[] lods = new LOD[3];

        for (int i = 0; i < 3; i++)
        {
            switch (i)
            {
                case 0:
                    Islands = new GameObject[transform.childCount];
                    for (int j = 0; j < transform.childCount; j++)
                    {
                        Islands[j] = transform.GetChild(j).gameObject;
                    }
                    break;
                // Index 2 has no case, so the third pass reuses the array built in the second
                // pass.
                case 1:
                    Islands = new GameObject[transform.childCount];
                    for (int j = 0; j < transform.childCount; j++)
                    {
                        Islands[j] = transform.GetChild(j).gameObject;
                    }
                    break;
            }
            // Islands is null only before the first pass, so all three slots get the same child
            // renderers.
            if(Islands != null)
            {
                Renderer[] rend = new Renderer[Islands.Length];
                for (int k = 0; k < Islands.Length; k++)
                {
                    Debug.Log( Islands[k].GetComponent<Renderer>());
                    rend[k] = Islands[k].GetComponent<Renderer>();
                    // Each pass sets lods[i] from the shared list, so the slot ends up holding
                    // every child's renderer.
                    lods[i] = new LOD(1f / (i + 1), rend);

                } 
            }                   
        }
        lodGroup.SetLODs(lods);

        lodGroup.RecalculateBounds();
    }
    
    private void Update()
    {
        timer += Time.deltaTime;
        // Level 1 is forced on every frame from 3 to 6 seconds. Past 6, level 2 is forced and the
        // timer restarts, so each level holds for about three seconds.
        if (timer > 3f)
            lodGroup.ForceLOD(1);
        if(timer > 6f)
        {
            Debug.Log("UpDated the lods");
            lodGroup.ForceLOD(2);
            timer = 0f;
        }
    } 
}
