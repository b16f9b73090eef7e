/*
 * Narrows a UI Image's clickable area to its PolygonCollider2D, so a raycast counts as a hit only
 * where the collider contains the pointer.
 */
using UnityEngine.UI;
using UnityEngine;

public class ImagePlus : UnityEngine.UI.Image {
    PolygonCollider2D _polygon;
    /// <summary>
    /// The collider is looked up on first use and then cached.
    /// </summary>
    PolygonCollider2D polygonClollider2D {
        get {
            if(_polygon == null) {
                _polygon = GetComponent<PolygonCollider2D>();
            }
            return _polygon;
        }
    }



    /// <summary>
    /// Converts Input.mousePosition through eventCamera, with z set to this object's world z, and
    /// reports whether the collider overlaps the resulting point.
    /// </summary>
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        bool res = false;
        Vector3 point = eventCamera.transform.position;
        point.z = transform.position.z;
        Vector3 pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, point.z);
        Vector3 v = eventCamera.ScreenToWorldPoint(pos);
        bool hit = polygonClollider2D.OverlapPoint(v);
        if(hit) {//点落入多边形
            res = true;
        }else {//空气
            
        }
        return res;
    }
}
