using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Geometry helpers
    /// </summary>
    public static class ComputationUtils
    {
        /// <summary>
        /// True if the two values are at most tolerance apart.
        /// </summary>
        public static bool AreInVicinity(float value, float otherValue, float tolerance)
        {
            return Mathf.Abs(value - otherValue) <= tolerance;
        }

        /// <summary>
        /// True if the rect of contained lies entirely inside the rect of container (world space, no rotation).
        /// </summary>
        public static bool DoesRectContainRect(RectTransform container, RectTransform contained)
        {
            Vector2 containerMin, containerMax, containedMin, containedMax;
            GetWorldBounds(container, out containerMin, out containerMax);
            GetWorldBounds(contained, out containedMin, out containedMax);

            return containedMin.x >= containerMin.x && containedMax.x <= containerMax.x &&
                   containedMin.y >= containerMin.y && containedMax.y <= containerMax.y;
        }

        /// <summary>
        /// The point of the segment [segmentStart, segmentEnd] closest to point.
        /// </summary>
        public static Vector2 GetPositionOnSegment(Vector2 segmentStart, Vector2 segmentEnd, Vector2 point)
        {
            float dx = segmentEnd.x - segmentStart.x;
            float dy = segmentEnd.y - segmentStart.y;
            float squaredLength = dx * dx + dy * dy;

            if (squaredLength <= 0f)
            {
                return segmentStart;
            }

            float t = ((point.x - segmentStart.x) * dx + (point.y - segmentStart.y) * dy) / squaredLength;
            t = Mathf.Clamp(t, 0f, 1f);

            return new Vector2(segmentStart.x + t * dx, segmentStart.y + t * dy);
        }

        private static void GetWorldBounds(RectTransform rectTransform, out Vector2 min, out Vector2 max)
        {
            Vector3 position = rectTransform.position;
            Vector3 scale = rectTransform.lossyScale;
            float width = rectTransform.rect.width * Mathf.Abs(scale.x);
            float height = rectTransform.rect.height * Mathf.Abs(scale.y);

            min = new Vector2(position.x - rectTransform.pivot.x * width, position.y - rectTransform.pivot.y * height);
            max = new Vector2(min.x + width, min.y + height);
        }
    }
}
