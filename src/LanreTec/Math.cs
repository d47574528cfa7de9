/*
 * Static helpers for angles, aspect ratios, midpoints and per-component interpolation of Unity
 * vectors. GetNearestAngle moves each Euler component of a target angle by a full turn when that
 * brings it closer to the current one, so interpolating toward it takes the short way round. The
 * ratio helpers derive one side of a rectangle from the other side and a width-to-height ratio, as
 * GUIElem uses them.
 */
using UnityEngine;

namespace LanreTec
{
    public class Math
    {

        public static Vector3 GetNearestAngle(Vector3 angleToApproach, Vector3 currentAngle)
        {
            return new Vector3(nearestAngleFloat(angleToApproach.x, currentAngle.x), nearestAngleFloat(angleToApproach.y, currentAngle.y), nearestAngleFloat(angleToApproach.z, currentAngle.z));
        }

        static float nearestAngleFloat(float angleToApproach, float currentAngle)
        {
            if (currentAngle > angleToApproach)
            {
                // Current above target: current 350 and target 10 give |360 - 350 + 10| = 20 <
                // 340, so 370 is returned.
                return (Mathf.Abs(360 - (currentAngle % 360) + angleToApproach) < (currentAngle - angleToApproach)) ? 360 + angleToApproach : angleToApproach;
            }
            else
            {
                // Target above current: current 10 and target 350 give 20 < 340, so -10 is
                // returned.
                return (Mathf.Abs(360 - angleToApproach + currentAngle) < (angleToApproach - currentAngle)) ? angleToApproach - 360 : angleToApproach;
            }
        }

        public static float GetWidthFromRatio(float height, float ratioWidth, float ratioHeight)
        {
            // Height 80 with a 2:1 ratio gives width 160.
            return (height * ratioWidth) / ratioHeight;
        }

        public static float GetHeightFromRatio(float width, float ratioWidth, float ratioHeight)
        {
            return (width * ratioHeight) / ratioWidth;
        }

        public static float GetAngleBetweenVectors(Vector2 v1, Vector2 v2)
        {
            // Signed difference of the two directions in radians, not wrapped: (1,0) to (0,1)
            // gives π/2, but the result can lie anywhere between -2π and 2π.
            return Mathf.Atan2(v2.y, v2.x) - Mathf.Atan2(v1.y, v1.x);
        }

        public static Vector2 MiddleOfSegment(Vector2 p1, Vector2 p2)
        {
            // Equal to the average of the two points.
            return p2 + (p1 - p2) / 2;
        }

        public static Vector3 MiddleOfSegment(Vector3 p1, Vector3 p2)
        {
            return p2 + (p1 - p2) / 2;
        }

        public static Vector3 Lerp(Vector3 vFrom, Vector3 vTo, float fAmount)
        {
            // Mathf.Lerp clamps fAmount to 0..1, so the result never goes past either end.
            return new Vector3(
                            Mathf.Lerp(vFrom.x, vTo.x, fAmount),
                            Mathf.Lerp(vFrom.y, vTo.y, fAmount),
                            Mathf.Lerp(vFrom.z, vTo.z, fAmount)
                            );
        }

        public static Vector3 Lerp(Vector3 vFrom, Vector3 vTo, Vector3 vAmount)
        {
            // Each axis uses its own amount, so components can progress at different rates.
            return new Vector3(
                            Mathf.Lerp(vFrom.x, vTo.x, vAmount.x),
                            Mathf.Lerp(vFrom.y, vTo.y, vAmount.y),
                            Mathf.Lerp(vFrom.z, vTo.z, vAmount.z)
                            );
        }

        public static Vector2 Lerp(Vector2 vFrom, Vector2 vTo, float fAmount)
        {
            return new Vector2(
                            Mathf.Lerp(vFrom.x, vTo.x, fAmount),
                            Mathf.Lerp(vFrom.y, vTo.y, fAmount)
                            );
        }

        public static Vector2 Lerp(Vector2 vFrom, Vector2 vTo, Vector2 vAmount)
        {
            return new Vector2(
                            Mathf.Lerp(vFrom.x, vTo.x, vAmount.x),
                            Mathf.Lerp(vFrom.y, vTo.y, vAmount.y)
                            );
        }
    }
}
