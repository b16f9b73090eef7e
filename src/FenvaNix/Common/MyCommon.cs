/*
 * Builds one world-space Bounds around every Renderer under a Transform, starting from the mean of
 * the renderer centres.
 */
using UnityEngine;

namespace FenvaNix
{
    public class MyCommon
    {
        /// <summary>
        /// 获取Transform下所有渲染器的包围盒
        /// </summary>
        public static Bounds GetTransfromBounds(Transform tf, bool ignoreDisactive = false)
        {
            Vector3 center = Vector3.zero;
            // ignoreDisactive is inverted into includeInactive, so passing true skips renderers on
            // inactive objects.
            Renderer[] renderers = tf.GetComponentsInChildren<Renderer>(!ignoreDisactive);
            foreach (Renderer renderer in renderers)
            {
                center += renderer.bounds.center;
            }

            if (renderers.Length > 0)
                center /= renderers.Length;
            // Starting at the mean centre rather than the origin keeps the origin out of the box;
            // with no renderers the result is a zero-size box at the origin.
            Bounds bounds = new Bounds(center, Vector3.zero);
            foreach (Renderer renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }

            return bounds;
        }
    }
}
