/*
 * Drives a shared sine wave: each frame it advances a timer on unscaled time, turns it into a wave
 * value and passes it to every OceanUpdateDel subscriber. Instance points to the component from
 * Awake until it is disabled.
 */
using UnityEngine;

public class IngameOceanManager : MonoBehaviour
{
    public delegate void FloatDel(float f);
    /// <summary>
    /// The empty default handler lets Update invoke the delegate without a null check.
    /// </summary>
    public FloatDel OceanUpdateDel = (float f) => {};

    static IngameOceanManager instance;
    public static IngameOceanManager Instance { get { return instance; } }

    [Range(0.2f, 10f)]
    public float Period = 3.0f;
    [Range(0f, 5f)]
    public float yLength = 5.0f;
    [Range(-20f, 20f)]
    public float yStartPos = 5.0f;
    float offset = 0.0f;

    // 원의 외곽 둘레를 구하는 상수.
    const float tPi = 2 * Mathf.PI;

    private float timer = 0.0f;

    private void Awake() {
        instance = this;
    }

    private void OnDisable() {
        instance = null;
    }
    private void Start() {
        // A random starting phase, so the wave does not begin at the same point each scene.
        timer = Random.Range(0f, 33f);
    }
    void Update() {
        timer += Time.unscaledDeltaTime;

        // With Period 3 the value repeats every 3 seconds and spans -0.15 to 1.85; at timer 0.75
        // it is sin(π/2)+0.85 = 1.85.
        offset = Mathf.Sin(timer / Period * tPi) + .85f;
        
        OceanUpdateDel(offset);
    }
}
