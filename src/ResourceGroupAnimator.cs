/*
 * Picks a coroutine for an animation type over a list of Animators: ResPickup, Unpack and Pack
 * each get a routine, and any other type yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceGroupAnimator : ObjectAnimatorBase
{
    public List<Animator> Animators;

    protected override IEnumerator GetTargetAnim(ObjectAnimationType type, ActionInfo info)
    {
        IEnumerator anim = null;
        switch (type)
        {
            case ObjectAnimationType.ResPickup:
                anim = PickupResource(info);
                break;
            case ObjectAnimationType.Unpack:
                anim = PackResource(info);
                break;
            case ObjectAnimationType.Pack:
                anim = UnpackResource(info);
                break;
        }
        return anim ;
    }

    void Animanim()
    {
        string trig = GetTrigger(ObjectAnimationType.Build);
        if (trig != null)
        {
            Animators[0].SetTrigger(trig);
        }
    }

    IEnumerator PickupResource(ActionInfo info)
    {
        // Capped by both values; for example, 4 animators and Amount 6 give 4.
        int size = Mathf.Min(Animators.Count, info.Amount);
        string trigger = GetTrigger(ObjectAnimationType.Build);


        yield break;
    }

    IEnumerator PackResource(ActionInfo info)
    {
        yield break;
    }

    IEnumerator UnpackResource(ActionInfo info)
    {
        yield break;
    }


}
