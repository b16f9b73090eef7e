/*
 * Insets or outsets a closed polygon by a fixed distance and draws both outlines as gizmos, the
 * input in green and the result in red. Update recomputes the result from points and ScaledValue
 * each frame. DoTangramScale finds the winding at the topmost vertex through bIsAntiClockwise,
 * then moves each vertex along its corner bisector; a negative distance shrinks the shape and a
 * positive one grows it, whatever the winding.
 */
using UnityEngine;

public class MyTangramTest : MonoBehaviour
{
    public Vector2[] resultPoints;
    public Vector2[] points = { new Vector2(0, 0), new Vector2(360, 0), new Vector2(240, 180), new Vector2(180, 120) };

    public int ScaledValue = -10;
    void Start()
    {
        resultPoints = new Vector2[points.Length];
        resultPoints = DoTangramScale(points, ScaledValue);
    }

    void Update()
    {
        resultPoints = DoTangramScale(points, ScaledValue);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        for (int i = 0; i < points.Length - 1; i++)
        {
            Gizmos.DrawLine(points[i], points[i + 1]);
        }
        Gizmos.DrawLine(points[points.Length - 1], points[0]);


        // Skips the red outline until resultPoints holds a point for every input vertex.
        if (resultPoints == null || resultPoints.Length < points.Length) return;
        Gizmos.color = Color.red;
        for (int i = 0; i < points.Length - 1; i++)
        {
            Gizmos.DrawLine(resultPoints[i], resultPoints[i + 1]);
        }
        Gizmos.DrawLine(resultPoints[resultPoints.Length - 1], resultPoints[0]);
    }

    public Vector2[] DoTangramScale(Vector2[] tangramPoints, float scaleDis)
    {
        Vector2[] resultPoints = new Vector2[tangramPoints.Length];
        Vector2[] tangramDirArray = new Vector2[tangramPoints.Length];
        float maxY = float.MinValue;
        int maxYIndex = -1;
        // One pass finds the first vertex with the greatest y and the unit direction of each edge,
        // the last edge wrapping back to point 0.
        for (int i = 0; i < tangramPoints.Length; i++)
        {
            var point = tangramPoints[i];
            if (point.y > maxY)
            {
                maxY = point.y;
                maxYIndex = i;
            }

            Vector2 nextPoint;
            if (i + 1 == tangramPoints.Length)
            {
                nextPoint = tangramPoints[0];
            }
            else
            {
                nextPoint = tangramPoints[i + 1];
            }
            tangramDirArray[i] = (nextPoint - point).normalized;
        }

        // The topmost vertex can't be a reflex corner, so the turn there gives the polygon's
        // winding; for anti-clockwise input the sign is flipped so a negative distance still moves
        // inward.
        bool isAntiClockwise = bIsAntiClockwise(maxYIndex, tangramDirArray);
        if (isAntiClockwise)
        {
            scaleDis = -scaleDis;
        }

        for (int i = 0; i < tangramDirArray.Length; i++)
        {
            var lastDir = Vector2.zero;
            if (i == 0)
            {
                lastDir = tangramDirArray[tangramDirArray.Length - 1];
            }
            else
            {
                lastDir = tangramDirArray[i - 1];
            }
            var nextDir = tangramDirArray[i];

            // Corner angle from the outgoing edge to the reversed incoming edge; its sign changes
            // at reflex corners, which flips the offset to the other side there.
            float angle = Vector2.SignedAngle(nextDir, -lastDir);
            float angleToRad = angle * Mathf.Deg2Rad;

            // A point d along the bisector of a corner of angle θ lies d·sin(θ/2) from both edges,
            // so d = scaleDis / sin(θ/2) shifts each edge by |scaleDis|. Default points: at (0,0)
            // θ ≈ 33.7°, scaleDis becomes 10, and the vertex moves 10 / 0.29 ≈ 34.5 along the
            // inward bisector.
            resultPoints[i] = tangramPoints[i] + scaleDis / Mathf.Sin(angleToRad / 2f) * (-lastDir + nextDir).normalized;
        }

        return resultPoints;
    }

    bool bIsAntiClockwise(int maxYIndex, Vector2[] tangramDirArray)
    {
        Vector2 lastDir = Vector2.zero;
        if (maxYIndex == 0)
        {
            lastDir = tangramDirArray[tangramDirArray.Length - 1];
        }
        else
        {
            lastDir = tangramDirArray[maxYIndex - 1];
        }
        var nextDir = tangramDirArray[maxYIndex];
        // Crossing the z = 0 vectors leaves only a z component; positive z means a left turn at
        // the top vertex, hence anti-clockwise order.
        var corss = Vector3.Cross(nextDir, -lastDir);
        var isAntiClockwise = corss.z > 0;


        Debug.Log(corss + " 是否是逆时针数组?  " + isAntiClockwise);
        return isAntiClockwise;
    }
}
