/*
 * Shows the ice road pieces on a board tile: one connection flag per direction switches the
 * horizontal and vertical road objects on or off.
 */
using UnityEngine;

namespace TileObjectsBehaviour
{
    public class IceRoadBehaviour : TileObjectBehaviour
    {
        public GameObject verticalRoad;
        public GameObject horizontalRoad;
        
        /// <summary>
        /// info가 바뀔 때마다 호출된다. info에 따른 Behaviour를 나타내기 위해서 사용함. (Indicator 등)
        /// </summary>
        protected override void UpdateInfo(TileObjectInfo info)
        {

        }

        public override void ResetTileObjectLogic()
        {
        
        }

        public override void ResetTileObjectAnim()
        {

        }

        /// <summary>
        /// Only the Right and Up entries are read, so the array must be indexable by those
        /// RoadDirection values; Left and Down connections have no effect here.
        /// </summary>
        public void UpdateIndicator(bool[] roadConnected)
        {
            var horizontalConnected = roadConnected[(int)RoadDirection.Right];
            var verticalConnected = roadConnected[(int)RoadDirection.Up];
            
            horizontalRoad.SetActive(horizontalConnected);
            verticalRoad.SetActive(verticalConnected);
        }
    }
}
