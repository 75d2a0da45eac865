/*
 * Static geometry helpers for UI elements that work on world-space corners and positions: a
 * point-in-rectangle test, a rectangle overlap test, and copying one element's position and size
 * onto another.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

class Helpers
{
    /// <summary>
    /// Obj must carry a RectTransform. GetWorldCorners fills bottom-left, top-left, top-right,
    /// bottom-right, so indices 0 and 2 bound the box, and points lying on an edge count as inside.
    /// </summary>
    public static bool IsPointInsideObject(GameObject Obj, Vector2 V)
    {
        RectTransform ObjRect = Obj.transform as RectTransform;
        Vector3[] WorldCorners = new Vector3[4];
        ObjRect.GetWorldCorners(WorldCorners);

        Vector3 BottomLeft = WorldCorners[0];
        Vector3 TopRight = WorldCorners[2];
        if (V.x < BottomLeft.x || V.y < BottomLeft.y || V.x > TopRight.x || V.y > TopRight.y)
        {
            return false;
        }
        return true;
    }

    public static bool rectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
    {
        Vector3[] v = new Vector3[4];
        Vector3[] v2 = new Vector3[4];

        rectTrans1.GetWorldCorners(v);
        rectTrans2.GetWorldCorners(v2);

        Vector3 bottomLeft = v[0];
        Vector3 topRight = v[2];
        Vector3 bottomLeft2 = v2[0];
        Vector3 topRight2 = v2[2];

        // Swap position of corners in case rectTrans has been rotated
        if (topRight2.x < bottomLeft2.x)
        {
            float TempPos = bottomLeft2.x;
            bottomLeft2.x = topRight2.x;
            topRight2.x = TempPos;
        }

        if (topRight2.y < bottomLeft2.y)
        {
            float TempPos = bottomLeft2.y;
            bottomLeft2.y = topRight2.y;
            topRight2.y = TempPos;
        }

        // The boxes are apart only if one lies wholly past the other on some axis, and touching
        // edges count as overlap. Only the second rectangle's corners were reordered, so the first
        // is taken as unrotated.
        if (bottomLeft.x > topRight2.x || bottomLeft.y > topRight2.y)
        {
            return false;
        }
        else if (topRight.x < bottomLeft2.x || topRight.y < bottomLeft2.y)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does nothing when either object is null or lacks a RectTransform. It copies world position
    /// and sizeDelta; sizeDelta is size relative to the anchors, so the visible sizes match only
    /// when both share the same anchor layout.
    /// </summary>
    public static void CopyPositionAndSize(GameObject ReferenceObject, GameObject ObjectToModify)
    {
        if (null == ReferenceObject || null == ObjectToModify)
            return;
        RectTransform RectRef = ReferenceObject.GetComponent<RectTransform>();
        RectTransform RectModify = ObjectToModify.GetComponent<RectTransform>();

        if (null == RectRef || null == RectModify)
            return;
        ObjectToModify.transform.position = ReferenceObject.transform.position;
        RectModify.sizeDelta = RectRef.sizeDelta;
    }
}
