/*
 * Plays show and hide clips on a floor indicator and tracks whether it is visible, so repeated
 * calls do not replay a clip; a desired state can be set first and then applied in one step.
 */
using UnityEngine;

namespace TileObjects
{
    /// <summary>
    /// 타일이 가진 상태를 표시해주는 맨 바닥의 상태형 인디케이터 스크립트
    /// </summary>
    public class TileIndicator : MonoBehaviour
    {
        public Animation anim;

        private bool _enabled = false;
        /// <summary>
        /// Holds the desired visibility set by ShowState or HideAndRememberState; it takes effect
        /// only when ApplyState runs.
        /// </summary>
        private bool _shouldBeEnabled = false;

        public void Show()
        {
            if (_enabled == true) return;
            _enabled = true;
            anim.Play("indicatorShow");
        }

        /// <summary>
        /// Unlike Show, this replays the show clip even when the indicator is already marked
        /// visible.
        /// </summary>
        public void ShowAnyway()
        {
            _enabled = true;
            anim.Play("indicatorShow");
        }

        public void Hide()
        {
            if (_enabled == false) return;
            _enabled = false;
            anim.Play("indicatorHide");
        }

        public void HideAndRememberState()
        {
            _shouldBeEnabled = false;
        }

        public void ShowState()
        {
            _shouldBeEnabled = true;
        }

        public void ApplyState()
        {
            if (_enabled == true && _shouldBeEnabled == false)
            {
                Hide();
            }
            else if(_enabled == false && _shouldBeEnabled == true)
            {
                Show();
            }
        }
    }
}
