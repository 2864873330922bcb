/*
 * Awake branches on the serialized SpawnConditionType: EnemyShips calls SpawnEnemyShips, and
 * AllyShips does nothing. The spawn settings are serialized but hidden in the inspector, the
 * per-difficulty transform arrays are shown, and SpawnedItems exposes the private array through a
 * getter only.
 */
using UnityEngine;


public class Spawner : MonoBehaviour {

    [SerializeField, HideInInspector]
    protected SpawnConditionType SpawnConditionType;
    [SerializeField, HideInInspector]
    protected SpawnType SpawnType; 
    [SerializeField, HideInInspector]
    protected string SpawnTag;
    [SerializeField, HideInInspector]
    protected int SpawnIndex;

    [SerializeField]
    protected Transform[] EasySpawns;
    [SerializeField]
    protected Transform[] NormalSpawns;
    [SerializeField]
    protected Transform[] HardSpawns;
    
    private Transform[] _spawnedItems;

    public Transform[] SpawnedItems
    {
        get { return _spawnedItems; }
    }

    void Awake()
    {
        switch (SpawnConditionType)
        {
            case SpawnConditionType.EnemyShips:
                SpawnEnemyShips();
                break;
            case SpawnConditionType.AllyShips:
                break;
        }
    }

    private void SpawnEnemyShips()
    {
    }
}
