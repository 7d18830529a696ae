/*
 * A mutable rectangle value given as Left, Top, Width and Height floats. It has no checks, so a
 * default instance is all zeros. The readonly getters allow reads on readonly instances without
 * defensive copies.
 */
namespace Zalvevan.AiSports.Postures.Things
{
    public struct FlatRange
    {
        private float left;
        private float top;
        private float width;
        private float height;

        public float Left
        {
            readonly get { return left; }
            set { left = value; }
        }

        public float Top
        {
            readonly get { return top; }
            set { top = value; }
        }

        public float Width
        {
            readonly get { return width; }
            set { width = value; }
        }

        public float Height
        {
            readonly get { return height; }
            set { height = value; }
        }
    }
}
