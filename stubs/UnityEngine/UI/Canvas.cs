// Stand-in for the Unity engine: Canvas, GraphicRaycaster and RectTransformUtility (screen-space
// overlay only: screen pixels are world units).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        // Where the line of sight through the screen point meets the rect's plane, in its local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = normal.z;
            if (Mathf.Abs(facing) < 1e-6f) return false;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            float t = Vector3.Dot(rect.position - origin, normal) / facing;
            localPoint = rect.InverseTransformPoint(origin + Vector3.forward * t);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        // Adds (without clearing) the pointed-at UI object if it lies under this canvas.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject target = EngineLoop.PointerTarget;
            if (EventSystem.IsUI(target) && target.transform.IsChildOf(transform))
                resultAppendList.Add(new RaycastResult { gameObject = target });
        }
    }
}
