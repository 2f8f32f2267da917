// Stand-in for the Unity engine (UnityEngine): RectTransformUtility. Screen points are world points
// here (a root canvas spans the screen from (0, 0)), so the camera is not needed.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Where the screen point meets the rect's plane, looking along +z.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Vector3 normal = rect.rotation * Vector3.forward;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            float facing = Vector3.Dot(normal, Vector3.forward);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(normal, rect.position - origin) / facing;
            worldPoint = origin + Vector3.forward * distance;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }
    }
}
