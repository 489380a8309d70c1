/*
 * Moves a carrier object between lobby cells. Its paths lie on a line at Angle degrees, with the
 * off-screen end OutsideY units above the target. Each move advances t by Speed over path length
 * per fixed step. MoveCoroutine reparents the carrier to the target so it ends sitting at local
 * zero. FlyingCoroutine instead crosses the target, fires the drop callback once and deactivates
 * the carrier.
 */
using System.Collections;
using UnityEngine;

namespace IsoLobby
{
    public class GiftGiver : MonoBehaviour
    {
        public int OutsideY;
        public float Angle;
        public float Speed;

        [System.Obsolete]
        public void StartDeliver(Vector3 dropPos, System.Action dropAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FlyingCoroutine(dropPos, dropAction));
        }

        IEnumerator FlyingCoroutine(Vector3 dropPos, System.Action dropAction)
        {
            // For example, OutsideY 10 and Angle 45 give yOffset -10, a slope of 1 and xOffset -10.
            // That makes from (x+10, y+10) and to (x-10, y-10), a diagonal through dropPos.
            int yOffset = -OutsideY;
            float slope = Mathf.Tan(Mathf.Deg2Rad * Angle);
            float xOffset = yOffset / slope;

            Vector3 from = new Vector3(dropPos.x - xOffset, dropPos.y - yOffset, dropPos.z);
            Vector3 to = new Vector3(dropPos.x + xOffset, dropPos.y + yOffset, dropPos.z);

            // t advances by the distance moved per fixed step divided by the path length. With
            // Speed 100 over 50 units and fixedDeltaTime 0.02, t grows by 0.04 and the move takes
            // 25 steps.
            float step = Speed / (from - to).magnitude * Time.fixedDeltaTime;

            float t = 0f;

            bool dropPassed = false;
            while (t <= 1f)
            {
                t += step;
                transform.position = Vector3.Lerp(from, to, t);

                // The flag makes the drop fire once, on the first step at or below the target's
                // height.
                if (!dropPassed && transform.position.y <= dropPos.y)
                {
                    dropPassed = true;
                    Drop(dropPos);
                    dropAction?.Invoke();
                }
                yield return new WaitForFixedUpdate();
            }
            transform.position = to;

            gameObject.SetActive(false);
        }

        IEnumerator MoveCoroutine(Vector3 from, Transform to)
        {
            // SetParent keeps the world position by default. The start point is therefore
            // converted into the target's local space, and the carrier ends at the target's local
            // origin.
            transform.SetParent(to);

            Vector3 fromLocal = to.InverseTransformPoint(from);
            Vector3 toLocal = Vector3.zero;

            float step = Speed / (fromLocal - toLocal).magnitude * Time.fixedDeltaTime;

            float t = 0f;

            do
            {
                t += step;
                transform.localPosition = Vector3.Lerp(fromLocal, toLocal, t);
                yield return new WaitForFixedUpdate();
            } while (t <= 1f);
        }


        /// <summary>
        /// Resets the local position whenever the object is disabled, including at the end of
        /// FlyingCoroutine.
        /// </summary>
        private void OnDisable()
        {
            transform.localPosition = Vector3.zero;
        }

        void Drop(Vector3 at)
        {
            Debug.Log("dropped");
        }

        public void AppearFromOuterScreen(StageCell stageCell)
        {
            Vector3 toPos = stageCell.transform.position;
            int yOffset = -OutsideY;
            float slope = Mathf.Tan(Mathf.Deg2Rad * Angle);
            float xOffset = yOffset / slope;

            // Uses the same slope as FlyingCoroutine's start point, so the carrier enters from off
            // screen along that line.
            Vector3 from = new Vector3(toPos.x - xOffset, toPos.y - yOffset, toPos.z);

            StartCoroutine(MoveCoroutine(from, stageCell.transform));
        }

        public void MoveAndSit(StageCell from, StageCell to)
        {
            StartCoroutine(MoveCoroutine(from.transform.position, to.transform));    
        }

        public void MoveAndSit(StageCell from, ChapterCell to)
        {
            StartCoroutine(MoveCoroutine(from.transform.position, to.transform));
        }

        public void MoveAndSit(ChapterCell from, StageCell to)
        {
            StartCoroutine(MoveCoroutine(from.transform.position, to.transform));
            
        }

        public void Sit(ChapterCell cell)
        {
            SetPosFromCell(cell);
        }
        public void Sit(StageCell cell)
        {
            SetPosFromCell(cell);
        }

        void SetPosFromCell(MonoBehaviour cell)
        {
            transform.SetParent(cell.transform);
            transform.localPosition = Vector3.zero;
        }
    }
}
