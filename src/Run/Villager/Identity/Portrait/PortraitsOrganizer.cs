/*
 * Hands out portrait grid cells from shared static state and grows the grid as a square. Cells
 * come out as (0,0), (1,0), (0,1), (1,1), (2,0), (2,1), (0,2), (1,2), (2,2), then continue down
 * column 3. ResetGrid starts again at (0,0).
 */
using UnityEngine;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public static class PortraitsOrganizer
    {
        static RectInt portraitsGrid = new(0, 0, 1, 1);

        public static Vector2Int GetAvailablePosition()
        {
            Vector2Int position = portraitsGrid.position;

            // Select next box
            if (portraitsGrid.x < portraitsGrid.y)
            {
                portraitsGrid.x++;
            }
            else
            {
                portraitsGrid.y++;
            }

            // When the cursor leaves the current size, the smaller side grows: a new row is filled
            // left to right, or a new column top to bottom.
            if (portraitsGrid.x == portraitsGrid.width || portraitsGrid.y == portraitsGrid.height)
            {
                if (portraitsGrid.width > portraitsGrid.height)
                {
                    portraitsGrid.height++;
                    portraitsGrid.x = 0;
                    portraitsGrid.y = portraitsGrid.height - 1;
                }
                else
                {
                    portraitsGrid.width++;
                    portraitsGrid.y = 0;
                    portraitsGrid.x = portraitsGrid.width - 1;
                }
            }
            
            return position;
        }

        public static void ResetGrid()
        {
            portraitsGrid = new(0, 0, 1, 1);
        }
    }

}
