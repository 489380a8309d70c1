/*
 * A land cell that takes clicks and, on Start, shows one randomly chosen decoration from
 * tileObject and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileLand : TileScript
{
    public List<GameObject> tileObject;
    protected override void InnerStart()
    {
        interactableTile = true;
    }
    void Start()
    {
        // The integer Range excludes the upper bound, so n is always a valid index. An empty list
        // leaves nothing shown.
        var n = UnityEngine.Random.Range(0, tileObject.Count);
        for (int i = 0; i < tileObject.Count; i++)
        {
            tileObject[i].SetActive(false);
            if(i == n)
            {
                tileObject[i].SetActive(true);
            }
        }
    }
}
