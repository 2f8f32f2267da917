/*
 * Gives the position along one axis of a cell in a row of equal cells centred on initialOffset.
 */
using UnityEngine;

namespace CardCreator.Utils
{
    public static class GridUtils
    {
        public static float GetPositionCentered(float initialOffset, int cellCount, int cellIndex, float cellSize, float cellSpacing)
        {
            int multiplier = -1;
            bool isEven = cellCount % 2 == 0;
            float offset = initialOffset;
            // Example with 4 cells, size 10, spacing 2, offset 0: index 1 gives -6, index 0 gives
            // -18, index 2 gives +6 and index 3 gives +18. With an odd count of 3, index 0 gives
            // -12, index 1 gives 0 and index 2 gives +12.
            if (isEven)
            {
                bool isNegativeCell = cellIndex < (cellCount / 2);
                multiplier = cellIndex - (isNegativeCell ? (cellCount / 2) - 1 : (cellCount / 2));
                offset = initialOffset + (cellSize / 2 + cellSpacing / 2 + (cellSize + cellSpacing) * Mathf.Abs(multiplier)) * (isNegativeCell ? -1 : 1);
            }
            else
            {
                multiplier = cellIndex - (cellCount / 2);
                offset = initialOffset + multiplier * (cellSize + cellSpacing);
            }
            return offset;
        }
    }
}
