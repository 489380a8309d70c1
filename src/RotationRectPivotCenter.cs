/*
 * Spins this RectTransform about its Z axis at 180 degrees per second.
 */
using UnityEngine;

public class RotationRectPivotCenter : MonoBehaviour
{
    RectTransform rect;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    void Update()
    {
        rect.Rotate(Vector3.forward, 180 * Time.deltaTime);
    }
}
