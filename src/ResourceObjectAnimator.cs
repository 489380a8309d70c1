/*
 * Fires the Load, Unload, Build or Reset trigger on the assigned Animator, whose controller has to
 * define those names.
 */
using UnityEngine;

public class ResourceObjectAnimator : MonoBehaviour
{
    public Animator animator;

    public void TriggerLoadAnim()
    {
        animator.SetTrigger("Load");
    }

    public void TriggerUnloadAnim()
    {
        animator.SetTrigger("Unload");
    }

    public void TriggerBuildAnim()
    {
        animator.SetTrigger("Build");
    }

    public void TriggerResetAnim()
    {
        animator.SetTrigger("Reset");
    }
}
