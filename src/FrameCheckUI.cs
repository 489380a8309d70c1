/*
 * Shows four frame rates in a child Text, each averaged over the last ten frames of one Time delta
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FrameCheckUI : MonoBehaviour
{
    Text text;
    Queue<float>[] recentTimes = new Queue<float>[4];

    float[] curTime = new float[4];
    float[] sumTime = new float[4];

    void Start()
    {
        text = GetComponentInChildren<Text>();
        for (int i = 0; i < 4; i++)
        {
            recentTimes[i] = new Queue<float>();
        }

    }

    void Update()
    {
        curTime[0] = Time.deltaTime;
        curTime[1] = Time.fixedDeltaTime;
        curTime[2] = Time.unscaledDeltaTime;
        curTime[3] = Time.smoothDeltaTime;

        for(int i =0; i < 4; i++)
        {
            sumTime[i] += curTime[i];
            recentTimes[i].Enqueue(curTime[i]);
            if (10 < recentTimes[i].Count)
            {
                sumTime[i] -= recentTimes[i].Dequeue();
            }
        }

        // Ten over the sum of the last ten deltas is the mean rate: ten deltas of 0.02 s sum to
        // 0.2, giving 50. The fixed step doesn't vary per frame, so its row shows one over that
        // step.
        text.text =
$@"{(1f / sumTime[0]) * 10f:0}
{(1f / sumTime[1]) * 10f:0}
{(1f / sumTime[2]) * 10f:0}
{(1f / sumTime[3]) * 10f:0}";

    }
}
