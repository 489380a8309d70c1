/*
 * Shows a truck's amount as a row of eyes plus one marker, and can blink them between normal and
 * red sets. The four lists share indices, and each must be at least as long as Indicators.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TruckAmountIndicator : MonoBehaviour
{
    public List<GameObject> eyes;
    public List<GameObject> eyesRed;

    public List<GameObject> Indicators;
    public List<GameObject> IndicatorsRed;

    private int curCount;

    const float maxTime = 0.4f; // one direction blink time

    void Awake()
    {
        DisableAllIndicator();
    }

    private void DisableAllIndicator()
    {
        for (int i = 0; i < Indicators.Count; ++i)
        {
            eyes[i].SetActive(false);
            Indicators[i].SetActive(false);
            eyesRed[i].SetActive(false);
            IndicatorsRed[i].SetActive(false);
        }
    }

    public void EnableIndicatorToValue(int value)
    {
        // Clamped to the indicator count, so value 5 with 3 indicators lights eyes 0 to 2 and
        // marker 2; value must be at least 1.
        curCount = Mathf.Min(value, Indicators.Count);

        DisableAllIndicator();
        for (int i = 0; i < curCount; ++i)
        {
            eyes[i].SetActive(true);
        }
        Indicators[curCount - 1].SetActive(true);
    }

    public IEnumerator BlinkEye()
    {
        DisableAllIndicator();

        bool toggle = false;
        float timer = 0.0f;
        while (true)
        {
            // Unscaled time ignores timeScale. The loop never ends, so the caller stops it; the
            // red set shows first, and the sets swap every 0.4 s.
            timer += Time.unscaledDeltaTime;

            for (int i = 0; i < curCount; ++i)
            {
                eyes[i].SetActive(toggle);
                eyesRed[i].SetActive(!toggle);
            }
            Indicators[curCount - 1].SetActive(toggle);
            IndicatorsRed[curCount - 1].SetActive(!toggle);

            if (timer > maxTime)
            {
                timer = 0.0f;
                toggle = !toggle;
            }

            yield return null;
        }
    }
}
