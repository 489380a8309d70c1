/*
 * On Start, scatters random decoration props over a square around the tile and parents them to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileRandomDeco : MonoBehaviour
{
    public List<GameObject> decoPool;

    [SerializeField]
    private float squareRange;
    [SerializeField]
    private float spawnChance;
    [SerializeField]
    private int maxProps;


    [SerializeField] 
    private List<GameObject> spawnedDeco;
    private void Start()
    {
        SpawnDeco();
    }

    public void SpawnDeco()
    {
        spawnedDeco = new List<GameObject>();
        for (int i = 0; i < maxProps; i++)
        {
            // The int overload returns 0 to 99, so spawnChance acts as a percentage; for example,
            // 25 passes on rolls 0 to 24.
            if (Random.Range(0, 100) < spawnChance)
            {
                var pos = transform.position +
                          new Vector3(Random.Range(-squareRange, squareRange), 14f,
                              Random.Range(-squareRange, squareRange));

                // decoPool must hold a prefab whenever a roll passes. Parenting after placement
                // keeps the world position, so the scale of 0.5 to 3 is relative to the tile.
                var randomDeco = Instantiate(decoPool[Random.Range(0, decoPool.Count)], pos, Quaternion.identity);
                randomDeco.transform.Rotate(0f, Random.Range(0f, 360), 0f);
                randomDeco.transform.parent = transform;
                var deocScale = Random.Range(0.5f, 3f);
                randomDeco.transform.localScale = new Vector3(deocScale, deocScale, deocScale);

                spawnedDeco.Add(randomDeco);
            }
        }
    }
}
