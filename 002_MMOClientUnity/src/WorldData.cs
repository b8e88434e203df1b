/*
 * Describes a world by name, two corner points and tile dimensions held as float arrays. Width and
 * Height are derived from the first and second components of the corners.
 */
namespace MMO.Client.Unity
{
    public class WorldData
    {
        public string Name
        {
            get;
            set;
        }
        public float[] TopLeftCorner
        {
            get;
            set;
        }
        public float[] BottomRightCorner
        {
            get;
            set;
        }
        public float[] TileDimensions
        {
            get;
            set;
        }
        public float Width
        {
            get
            {
                // Example: top-left [0, 0] and bottom-right [100, 50] give Width 100 and Height
                // 50; both corners must be set.
                return BottomRightCorner[0] - TopLeftCorner[0];
            }
        }
        public float Height
        {
            get
            {
                return BottomRightCorner[1] - TopLeftCorner[1];
            }
        }
    }
}
