/*
 * The mountains on a chapter island, which rise with the chapter's progress: at 0 they stand at
 * the position they were placed at, at 1 they are moved by fullOffset, and in between by the same
 * fraction of it.
 */
using UnityEngine;

namespace IsoLobby
{
    public class ChapterMountain : MonoBehaviour
    {
        public Vector3 fullOffset = new Vector3(0, 20, 0);

        private Vector3 basePosition;
        private bool hasBasePosition = false;

        /// <summary>
        /// progress runs from 0 to 1 and is clamped to that range; calling it again replaces the
        /// previous offset instead of adding to it.
        /// </summary>
        public void SetOffset(float progress)
        {
            if (!hasBasePosition)
            {
                basePosition = transform.localPosition;
                hasBasePosition = true;
            }
            transform.localPosition = basePosition + fullOffset * Mathf.Clamp01(progress);
        }
    }
}
