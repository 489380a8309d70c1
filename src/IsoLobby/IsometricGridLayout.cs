/*
 * Places the children of innerStages on a slanted grid every frame. Child i goes to column i mod
 * ColumnCount and row i div ColumnCount. Each axis adds a step along its own angle, scaled by
 * Spacing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace IsoLobby
{
    public class IsometricGridLayout : MonoBehaviour
    {
        public Vector2 CellSize = new Vector2(245, 308);
        public Vector2 Spacing = new Vector2(-40, -100);
        public float HorizontalAngle;
        public float VerticalAngle;
        public int ColumnCount = 4;
        public Transform innerStages;
        public TextAlignment HorizontalAlign;

        private void Awake()
        {
            if (innerStages == null) innerStages = this.transform;
        }

        private void Update()
        {
            AdjustChildren();
        }


        public void AdjustChildren()
        {
            // A zero column count would make the modulo divide by zero, so it is forced to 1.
            if(ColumnCount == 0)
            {
                ColumnCount = 1;
            }
            float cosXAngle = Mathf.Cos(Mathf.Deg2Rad * HorizontalAngle);
            float sinXAngle = Mathf.Sin(Mathf.Deg2Rad * HorizontalAngle);
        
            float cosYAngle = Mathf.Cos(Mathf.Deg2Rad * VerticalAngle);
            float sinYAngle = Mathf.Sin(Mathf.Deg2Rad * VerticalAngle);

            // This is the right-aligned offset; Left drops it and Center halves it. For example, 4
            // columns, HorizontalAngle 0 and Spacing.x -40 give 120, or 60 when centered.
            float xInit = -cosXAngle * (ColumnCount - 1) * Spacing.x;
            
            if (HorizontalAlign == TextAlignment.Left)
            {
                xInit = 0f;
            }
            else if (HorizontalAlign == TextAlignment.Center)
            {
                xInit = xInit / 2;
            }

            for (int i = 0; i < innerStages.childCount; i++)
            {
                Transform targetTransform = innerStages.GetChild(i);

                int widthIndex = (i % ColumnCount);
                int heightIndex = (i / ColumnCount);

                // Using those values with VerticalAngle 90 and right alignment, child 5 is column
                // 1, row 1. Its x is -40 + 120 = 80 and its y is -100.
                float xPos = (cosXAngle * widthIndex + cosYAngle * heightIndex) * Spacing.x + xInit;
                float yPos = (sinXAngle * widthIndex + sinYAngle * heightIndex) * Spacing.y;
                targetTransform.localPosition = new Vector3(xPos, yPos, 0);
            }
        }
    }
}
