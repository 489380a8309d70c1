/*
 * Wires a settings switch to the sound-effect toggle in AudioManager and keeps the switch's
 * animation pose in step with the playEffect flag, both when the scene starts and after each
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SfxToggleButton : MonoBehaviour
{
    Animation anim;

    // Start is called before the first frame update
    void Start()
    {
        // 스위치 버튼에 넣기
        GetComponent<Button>().onClick.AddListener(ToggleEffect);
        anim = GetComponent<Animation>();
        CheckInit();
    }

    void CheckInit()
    {
        // With effects already off at start, the zero-length crossfade snaps straight to that pose
        // instead of animating into it.
        if (!AudioManager.Instance.playEffect)
        {

            anim.CrossFade("Btn_ToggleOn_Setting", 0f);
        }
    }

    void ToggleEffect()
    {
        AudioManager.Instance.ToggleEffect();
        AudioManager.Instance.PlayUIButtonClick();

        // playEffect is read after ToggleEffect has flipped it, so the clip matches the new state.
        if (AudioManager.Instance.playEffect)
        {
            anim.CrossFade("Btn_ToggleOff_Setting");
        }
        else
        {
            anim.CrossFade("Btn_ToggleOn_Setting");
        }
    }
}
