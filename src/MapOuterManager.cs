/*
 * Scatters random decorative objects in a ring around a stage's bounds. SpawnRandomObjs destroys
 * the previous set, then for each new object picks a prefab, searches for a free spot with
 * GetEmptyPos and stores the object in instances. The overlap test reads instances, so later
 * objects avoid earlier ones. Each object keeps its prefab's height and gets a random quarter-turn
 * about Y.
 */
using System.Linq;
using UnityEngine;

public class MapOuterManager : MonoBehaviour
{
    public MapOuterObject[] prefabs;
    MapOuterObject[] instances = new MapOuterObject[0];

    public int cntMin = 3, cntMax = 10;

    public float padX = 50, padZ = 50;
    public float gapX = 30, gapZ = 30;

    public void SpawnRandomObjs(Bounds stageBounds)
    {
        // Integer Random.Range excludes the upper bound, so the defaults give 3 to 9 objects.
        int objCount = Random.Range(cntMin, cntMax);

        // Also sizes instances to objCount; slots stay null until filled below, and the overlap
        // check skips null slots.
        DestroyObjs(objCount);

        foreach (var idx in Enumerable.Range(0, objCount))
        {
            var prefab = PickRandomPrefab();
            var pos = GetEmptyPos(stageBounds, prefab.Bounds);
            pos.y = prefab.transform.position.y;

            var obj = Instantiate(prefab, transform, false);
            obj.transform.position = pos;
            obj.transform.eulerAngles = GetRandomRot();

            instances[idx] = obj;
        }
    }

    public void SpawnObj(MapOuterObject prefab)
    {
        DestroyObjs(1);

        instances[0] = Instantiate(prefab, transform, false);
    }

    public void DestroyObjs(int newCnt = 0)
    {
        foreach (var item in instances)
        {
            Destroy(item.gameObject);
        }

        instances = new MapOuterObject[newCnt];
    }

    MapOuterObject PickRandomPrefab()
    {
        return prefabs[Random.Range(0, prefabs.Length)];
    }

    Vector3 GetEmptyPos(Bounds stage, Bounds bounds)
    {
        Vector3 pos = new Vector3();
        // Growing the size keeps the center, so each side moves out by half the gap; e.g. x from 0
        // to 100 with gapX 30 becomes -15 to 115, and padX 50 then gives minX -65 and maxX 165.
        stage.size += new Vector3(gapX, 0, gapZ);

        float minX = stage.min.x - padX;
        float leftBase = stage.min.x;
        float rightBase = stage.max.x;
        float maxX = stage.max.x + padX;

        float minZ = stage.min.z - padZ;
        float topBase = stage.min.z;
        float bottomBase = stage.max.z;
        float maxZ = stage.max.z + padZ;

        int cnt = 0;
        do
        {
            bool top = Random.Range(0, 2) == 0;
            bool left = Random.Range(0, 2) == 0;

            // When top, x spans the full padded width and z lies in the band before or after the
            // stage; otherwise z spans the stage's depth and x lies in the left or right band.
            float x = top ? Random.Range(minX, maxX) : left ? Random.Range(minX, leftBase) : Random.Range(rightBase, maxX);
            float z = !top ? Random.Range(topBase, bottomBase) : left ? Random.Range(bottomBase, maxZ) : Random.Range(minZ, topBase);

            pos = new Vector3(x, 0, z);

            bounds.center = pos; cnt++;

        } while (cnt < 1000 && !IsClearOfStageAndInstances(bounds, stage));

        if (cnt == 1000) print("outer spawner looped more than 1000");
        return pos;
    }

    Vector3 GetRandomRot()
    {
        int[] rots = new int[] { 0, 90, 180, 270 };
        var idx = Random.Range(0, rots.Length);

        return new Vector3(0, rots[idx], 0);
    }

    bool IsClearOfStageAndInstances(Bounds obj, Bounds stage)
    {
        if (stage.Intersects(obj)) return false;

        return instances.All(b => b == null || !obj.Intersects(b.Bounds));
    }
}
