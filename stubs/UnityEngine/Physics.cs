// A stand-in for the Unity engine, written for this project: axis-aligned box colliders and the
// linecast that the arrow uses, with the members that the scripts and the start call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An axis-aligned box centred on its transform's position; rotation is ignored.</summary>
    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
        public Vector3 normal;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        static List<(BoxCollider box, Vector3 center)> placed = new List<(BoxCollider, Vector3)>();

        internal static void PlaceBoxes(IEnumerable<BoxCollider> boxes) => placed = boxes.Select(b => (b, b.transform.position)).ToList();

        /// <summary>
        /// The nearest box, of an active object on a layer in the mask, that the segment from start to
        /// end enters; a box that holds the start point is not hit.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            float[] from = { start.x, start.y, start.z }, along = { end.x - start.x, end.y - start.y, end.z - start.z };
            foreach ((BoxCollider box, Vector3 center) in placed)
            {
                if (!box.gameObject.activeInHierarchy || (layerMask & 1 << box.gameObject.layer) == 0) continue;
                float[] low = { center.x - box.size.x / 2, center.y - box.size.y / 2, center.z - box.size.z / 2 };
                float[] high = { center.x + box.size.x / 2, center.y + box.size.y / 2, center.z + box.size.z / 2 };
                // Slab test: the segment is inside the box between the latest entry and the earliest exit.
                float enter = float.NegativeInfinity, exit = 1;
                int face = -1;
                for (int axis = 0; axis < 3; axis++)
                {
                    if (along[axis] == 0)
                    {
                        if (from[axis] < low[axis] || from[axis] > high[axis]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t0 = (low[axis] - from[axis]) / along[axis], t1 = (high[axis] - from[axis]) / along[axis];
                    if (t0 > t1) (t0, t1) = (t1, t0);
                    if (t0 > enter) { enter = t0; face = axis; }
                    if (t1 < exit) exit = t1;
                }
                if (enter <= 0 || enter > exit || enter >= nearest) continue;
                nearest = enter;
                float[] normal = new float[3];
                normal[face] = along[face] > 0 ? -1 : 1;
                hitInfo.transform = box.transform;
                hitInfo.point = start + (end - start) * enter;
                hitInfo.normal = new Vector3(normal[0], normal[1], normal[2]);
            }
            return hitInfo.transform != null;
        }
    }
}
