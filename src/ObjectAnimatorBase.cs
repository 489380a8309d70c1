/*
 * Base for animators that map each ObjectAnimationType to an Animator trigger name set in
 * triggerList, with subclasses supplying a coroutine per type through GetTargetAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct AnimTriggerType
{
    public ObjectAnimationType type;

    // name of trigger to activate in target Animator's component 
    public string trigger;
};

public abstract class ObjectAnimatorBase : MonoBehaviour
{
    public List<AnimTriggerType> triggerList;

    private Coroutine coroutine;

    public IEnumerator PlayAnim(ObjectAnimationType type, ActionInfo info)
    {
        IEnumerator anim = null;
        if (anim != null)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            yield return coroutine = StartCoroutine(anim);
        }
    }

    protected abstract IEnumerator GetTargetAnim(ObjectAnimationType type, ActionInfo info);

    // get trigger name from inner list
    protected string GetTrigger(ObjectAnimationType type)
    {
        for (int i = 0; i < triggerList.Count; ++i)
        {
            if (triggerList[i].type == type)
                return triggerList[i].trigger;
        }

        return null;
    }
}
