/*
 * On Awake, overrides the scene's CameraMover minimum zoom with this object's value and sets fixed
 * elasticity and over-stretch values.
 */
using UnityEngine;

public class CameraSizeOverrider : MonoBehaviour
{
    public float overriderMinCamSize;
    private void Awake()
    {
        CameraMover cameraMover = FindObjectOfType<CameraMover>();
        cameraMover.minZoom = overriderMinCamSize;
        cameraMover.elasticity = 0.06f;
        cameraMover.overStretch = 0.04f;
    }

}
