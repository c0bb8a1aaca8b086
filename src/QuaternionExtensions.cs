/*
 * Averages rotations by summing their components, flipping any quaternion whose dot product with
 * the first is negative, and normalising the result. Because q and -q are the same rotation, the
 * flip keeps opposite-signed copies of one rotation from cancelling out. The private delegates are
 * the small pieces of arithmetic this uses.
 */
using System;
using UnityEngine;

public static class QuaternionExtensions
{
    private static readonly Func<Quaternion, Quaternion, Quaternion> AddQuaternions = (a, b) =>
        new Quaternion(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);

    private static readonly Func<Quaternion, Quaternion> InvertQuaternion = a =>
        new Quaternion(-a.x, -a.y, -a.z, -a.w);

    private static readonly Func<Quaternion, float> QuaternionMagnitude = a =>
        Mathf.Sqrt(a.w * a.w + a.x * a.x + a.y * a.y + a.z * a.z);

    private static readonly Func<Quaternion, Quaternion> NormalizeQuaternion = a =>
    {
        float inversedMagnitude = 1f / QuaternionMagnitude(a);
        return new Quaternion(a.x * inversedMagnitude, a.y * inversedMagnitude, a.z * inversedMagnitude, a.w * inversedMagnitude);
    };

    private static readonly Func<Quaternion, Quaternion, float> DotQuaternion = (a, b) =>
        Quaternion.Dot(a, b);

    /// <summary>
    /// A non-negative dot product means both quaternions lie in the same hemisphere, so their
    /// components can be summed directly.
    /// </summary>
    private static readonly Func<Quaternion, Quaternion, bool> RotationsAreClose = (a, b) =>
        DotQuaternion(a, b) >= 0f;

    // constant-time cumulative callback for Average...
    private static Quaternion AverageQuaternion(ref Vector4 cumulative, Quaternion newRotation,
                                                Quaternion firstRotation, int count)
    {
        // ensure we aren't negating the rotation by checking if the dot of the rotations is below 0 from the first 
        if (!RotationsAreClose(newRotation, firstRotation))
        {
            newRotation = InvertQuaternion(newRotation);
        }

        // just used for averaging
        float addDet = 1f / count;
        cumulative.x += newRotation.x;
        cumulative.y += newRotation.y;
        cumulative.z += newRotation.z;
        cumulative.w += newRotation.w;


        // return the average of the quaternions
        Quaternion average = new Quaternion
        {
            x = cumulative.x * addDet,
            y = cumulative.y * addDet,
            z = cumulative.z * addDet,
            w = cumulative.w * addDet
        };

        return NormalizeQuaternion(average);
    }

    /// <summary>
    /// Each iteration recomputes the normalised average so far, and only the last one is returned.
    /// An empty array skips the loop and returns a quaternion with all four components zero, not
    /// the identity.
    /// </summary>
    public static Quaternion Average(Quaternion[] quaternions)
    {
        var cumulative = new Vector4();
        var result = new Quaternion();

        for (int i = 0, count = quaternions.Length; i < count; ++i)
        {
            result = AverageQuaternion(ref cumulative, quaternions[i], quaternions[0], quaternions.Length);
        }

        return result;
    }
}
