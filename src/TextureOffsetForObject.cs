/*
 * Init caches the renderer's material and measures the mesh height and a bottom Y position from
 * its bounds. SetOffsetValue runs Init when no material is cached yet, then returns.
 */
using UnityEngine;
using DG.Tweening;
public class TextureOffsetForObject : MonoBehaviour
{
    Material mat;
    [SerializeField]
    float maxSize = 0;//YmaxSize

    float bottomYPos = 0;

    public void Init()
    {
        mat = GetComponent<MeshRenderer>().material;
        Bounds bound = GetComponent<MeshFilter>().mesh.bounds;
        maxSize = bound.size.y;
        // Example: position.y 5, bounds height 2 and center.y 0 give a bottom Y of 4.
        bottomYPos = transform.position.y - maxSize / 2 + bound.center.y;
    }
    public void SetOffsetValue(float value)
    {
        if (mat == null)
        {
            Init();
            return;
        }
    }
}
