/*
 * Exposes the world-space bounds of the object's BoxCollider for overlap checks.
 */
using UnityEngine;

public class MapOuterObject : MonoBehaviour
{
    public Bounds Bounds => GetComponent<BoxCollider>().bounds;
}
