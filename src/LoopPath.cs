using UnityEngine;

public class LoopPath : MonoBehaviour {

    public Vector3[] m_points;

    private Vector3[] m_worldPoints;

    private float[] m_lengths;

    private float[] m_relativeLengths;

    const float sk_speedFactor = 60f;

    private float m_totalLength;

    private bool m_isValid;

    public bool IsValid
    {
        get
        {
            return m_isValid;
        }
    }

    private void Awake()
    {
        int count = m_points.Length;

        // A path with fewer than two points stays invalid, and MoveForwards then returns
        // Vector3.zero.
        if (count > 1)
        {
            // Pre-transform all the points into world space
            m_worldPoints = new Vector3[count];

            for (int i = 0; i < count; ++i)
            {
                m_worldPoints[i] = transform.TransformPoint(m_points[i]);
            }

            m_lengths = new float[count];
            m_totalLength = 0.0f;

            for (int i = 1; i < count; ++i)
            {
                m_lengths[i - 1] = GetLength(m_worldPoints[i], m_worldPoints[i - 1]);
                m_totalLength += m_lengths[i - 1];
            }

            // The last segment closes the loop back to point 0, so there are as many segments as
            // points.
            m_lengths[count - 1] = GetLength(m_worldPoints[count - 1], m_worldPoints[0]);
            m_totalLength += m_lengths[count - 1];

            m_relativeLengths = new float[count];

            for (int i = 0; i < count; ++i)
            {
                // Segment lengths as fractions of the loop, summing to 1. For example, segments of
                // 3, 1 and 4 give 0.375, 0.125 and 0.5.
                m_relativeLengths[i] = m_lengths[i] / m_totalLength;
            }

            // Point from now on are now world space
            m_points = m_worldPoints;

            m_isValid = true;
        }
    }

    private float GetLength(Vector3 start, Vector3 end)
    {
        return (start - end).magnitude;
    }

    public Vector3 MoveForwards(ref float position, float speed)
    {
        // Position is scalar too

        // Find the spline we're currently on
        if (m_isValid)
        {
            float accumulator = 0.0f;
            int index = 0;

            // Walks the segments until the one containing the normalized position is found. The
            // index wraps so the loop never runs past the array.
            while (accumulator + m_relativeLengths[index] < position)
            {
                accumulator += m_relativeLengths[index];
                ++index;

                if (index >= m_relativeLengths.Length)
                {
                    index = 0;
                }
            }

            // Now we know which spline we're on, we need to advance along it by the percentage
            float percentagePerSecond = (speed * GameTime.deltaTime * sk_speedFactor) / m_lengths[index];

            // To save the long-arithmetic above, we need to this this relative position to the overall one
            float relativePosition = (position - accumulator) / m_relativeLengths[index];
            // Can go past 1, which puts the point beyond the segment end and into the next segment
            // on the following call.
            relativePosition += percentagePerSecond;

            Vector3 nextPosition;

            if (index == m_worldPoints.Length - 1)
            {
                // The loop
                nextPosition = Vector3.Lerp(m_worldPoints[index], m_worldPoints[0], relativePosition);
            }
            else
            {
                nextPosition = Vector3.Lerp(m_worldPoints[index], m_worldPoints[index + 1], relativePosition);
            }

            // Normalise the relative position back to the overall one for storage
            position = (relativePosition * m_relativeLengths[index]) + accumulator;

            // Wrapping to 0 rather than subtracting 1 drops any overshoot past the end of the
            // loop.
            if (position > 1.0f)
            {
                position = 0.0f;
            }

            return nextPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Should only be used for spawning purposes, return value is a normalise value on the path which the pos
    /// is closest to.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public float GetClosestPosition(Vector3 pos)
    {
        float accumulator = 0.0f;

        // Find the spline we're currently on
        float closestDist = float.MaxValue;
        float closestPos = 0.0f;

        for (int index = 0; index < m_relativeLengths.Length; ++index)
        {
            float segmentPos = 0.0f;
            float segmentSqrDist = 0.0f;
            GetClosestPoint(index, pos, ref segmentPos, ref segmentSqrDist);

            if (segmentSqrDist < closestDist)
            {
                closestDist = segmentSqrDist;
                // Converts the segment-local fraction into a normalized loop position, the same
                // scale MoveForwards uses.
                closestPos = accumulator + (m_relativeLengths[index] * segmentPos);
            }

            accumulator += m_relativeLengths[index];
        }

        return closestPos;
    }

    private void GetClosestPoint(int section, Vector3 pos, ref float closestPos, ref float sqrDistance)
    {
        // Get two world-space points
        int i = section;
        // The last segment pairs with point 0, the same as in Awake.
        int j = i + 1 < m_worldPoints.Length ? i + 1 : 0;

        Vector3 v = pos - m_worldPoints[i];
        Vector3 proj = m_worldPoints[j] - m_worldPoints[i];
        float sqrProj = proj.sqrMagnitude;
        float dot = Vector3.Dot(v, proj);
        // Clamped to the segment. For example, a projection past the end gives 1, meaning the
        // segment's end point.
        closestPos = Mathf.Clamp01(dot / sqrProj);

        Vector3 projOnLine = m_worldPoints[i] + (proj * closestPos);
        sqrDistance = (projOnLine - pos).sqrMagnitude;
    }
}
