/*
 * Converts rectangles and points between viewport units, where 0..1 spans the screen or a given
 * pixel rectangle, and pixel units. Each component is scaled by the matching dimension. No axis is
 * flipped, so y keeps whatever orientation the input uses.
 */
using UnityEngine;

namespace LanreTec
{
    public class Conversions
    {
        public static Rect ConvertViewportToScreenCoordinates(Rect rect)
        {
            // For example, (0.1, 0.2, 0.5, 0.5) on an 800x600 screen becomes (80, 120, 400, 300).
            return new Rect(rect.x * Screen.width,
                            rect.y * Screen.height,
                            rect.width * Screen.width,
                            rect.height * Screen.height
                            );
        }

        public static Rect ConvertViewportToScreenCoordinates(Rect rect, Rect pixelViewport)
        {

            // Offsets by the target rectangle's origin: with pixelViewport (100, 0, 400, 300), x
            // 0.5 gives 100 + 200 = 300.
            return new Rect(pixelViewport.x + rect.x * pixelViewport.width,
                            pixelViewport.y + rect.y * pixelViewport.height,
                            rect.width * pixelViewport.width,
                            rect.height * pixelViewport.height
                            );
        }

        public static Vector2 ConvertViewportToScreenCoordinates(Vector2 v)
        {
            return new Vector2(v.x * Screen.width, v.y * Screen.height);
        }

        public static Vector2 ConvertScreenToViewportCoordinates(Vector2 v)
        {
            // Inverse of the Vector2 overload above: (400, 300) on 800x600 gives (0.5, 0.5).
            return new Vector2(v.x / Screen.width, v.y / Screen.height);
        }

        public static Rect ConvertScreenToViewportCoordinates(Rect rect)
        {
            return new Rect(
                        rect.x / Screen.width,
                        rect.y / Screen.height,
                        rect.width / Screen.width,
                        rect.height / Screen.height
                    );
        }
    }
}
