/*
 * Coroutine helpers for Animation. Play and ReverseNonTimeScale can step a clip by real time, so
 * it moves even when the time scale is zero. Each frame they add the real-time delta to a progress
 * value, write it to the clip's AnimationState as normalized time, and call Sample to apply the
 * pose. WaitForEnd just waits out normal playback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
    public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action onComplete = null)
    {
        // Only the false branch steps the clip by hand and calls onComplete. The true branch
        // starts normal playback and ends the coroutine at once without calling it.
        if (useTimeScale == false)
        {
            var currState = animation[clipName];
            var isPlaying = true;
            var progressTime = 0F;
            var timeAtLastFrame = 0F;

            animation.Stop();
            animation.Play(clipName);
            timeAtLastFrame = Time.realtimeSinceStartup;

            while (isPlaying)
            {
                var timeAtCurrentFrame = Time.realtimeSinceStartup;
                var deltaTime = timeAtCurrentFrame - timeAtLastFrame;
                timeAtLastFrame = timeAtCurrentFrame;

                progressTime += deltaTime;
                // Progress over length gives the normalized time: for a 2-second clip, 0.5 s of
                // real time gives 0.25.
                currState.normalizedTime = progressTime / currState.length;
                animation.Sample();

                if (progressTime >= currState.length)
                {
                    // Looping clips restart from zero and never leave the loop, so onComplete runs
                    // only for clips that aren't set to loop.
                    if (currState.wrapMode != WrapMode.Loop)
                        isPlaying = false;
                    else
                        progressTime = 0.0F;
                }

                yield return new WaitForEndOfFrame();
            }

            yield return null;

            if (null != onComplete) onComplete();
        }
        else
        {
            animation.Play(clipName);
        }
    }

    public static IEnumerator ReverseNonTimeScale(this Animation animation, AnimationClip clip, Action onComplete = null)
    {
        var currState = animation[clip.name];
        var isPlaying = true;
        var progressTime = 0F;
        var timeAtLastFrame = 0F;
        animation.clip = clip;

        timeAtLastFrame = Time.realtimeSinceStartup;

        while (isPlaying)
        {
            var timeAtCurrentFrame = Time.realtimeSinceStartup;
            var deltaTime = timeAtCurrentFrame - timeAtLastFrame;
            timeAtLastFrame = timeAtCurrentFrame;


            progressTime += deltaTime;
            // Play, Sample and Stop each frame apply the pose at the chosen time, and the clip
            // isn't left running on its own clock.
            animation.Play();
            // Time runs from 1 down to 0: for a 1-second clip, 0.25 s in gives 0.75, and Max keeps
            // it from going negative.
            currState.normalizedTime = Mathf.Max(0F, 1 - progressTime / currState.length);

            animation.Sample();
            animation.Stop();

            // The time is held at the first frame, so the last sample is the start pose even if the
            // last frame stepped past it.
            if (progressTime >= clip.length)
            {
                currState.normalizedTime = 0.0F;
                isPlaying = false;
            }

            yield return new WaitForEndOfFrame();
        }

        yield return null;

        if (null != onComplete) onComplete();

    }

    public static IEnumerator WaitForEnd(this Animation animation)
    {
        // The do-while yields at least one frame before it checks isPlaying.
        do
        {
            yield return null;
        } while (animation.isPlaying);
    }
}
