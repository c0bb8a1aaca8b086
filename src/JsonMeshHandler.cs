/*
 * Callers first feed every mesh vertex through DigestVertexData, which keeps one entry per
 * distinct position and records which original vertex index it came from. DigestFrameVertices then
 * reads a frame's flat "vertices" float array from a JSON token and, through that index map,
 * stores one position per unique vertex under the frame number. UpdateVertices takes a frame's
 * positions, or the base positions when that frame was never stored, and writes them transformed
 * into a caller's array at an offset. Vertex digestion must finish before frames are digested,
 * because each frame array is sized by the unique count at that moment.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

/// <summary>
/// Merges vertices that share a position into one unique vertex and keeps per-frame positions
/// for those unique vertices.
/// </summary>
public class JsonMeshHandler
{
    /// <summary>
    /// Maps a position to its index in vertexList, uvList, normalList and uniqueToInitial, which
    /// all grow together and stay the same length.
    /// </summary>
    Dictionary<Vector3, int> hashToUnique = new Dictionary<Vector3, int>();
    List<Vector3> vertexList = new List<Vector3>();
    List<Vector2> uvList = new List<Vector2>();
    List<Vector3> normalList = new List<Vector3>();
    /// <summary>
    /// For each unique index, the original vertex index of the first vertex seen at that position;
    /// used to find its coordinates in per-frame data.
    /// </summary>
    List<int> uniqueToInitial = new List<int>();

    Dictionary<int, Vector3[]> frameMesh = new Dictionary<int, Vector3[]>();

    public Vector3[] Vertices
    {
        get
        {
            return vertexList.ToArray();
        }
    }

    public Vector2[] Uvs
    {
        get
        {
            return uvList.ToArray();
        }
    }

    public Vector3[] Normals
    {
        get
        {
            return normalList.ToArray();
        }
    }

    public int FrameCount
    {
        get
        {
            return frameMesh.Count;
        }
    }

    public int VertexCount
    {
        get
        {
            return vertexList.Count;
        }
    }

    public void DigestVertexData(int initialIndex, Vector3 vertex, Vector2 uv, Vector3 normal)
    {
        // Keyed by position only. The first vertex seen at a position keeps its uv and normal,
        // and later ones are dropped.
        if (!hashToUnique.ContainsKey(vertex))
        {
            hashToUnique.Add(vertex, vertexList.Count);
            vertexList.Add(vertex);
            uvList.Add(uv);
            normalList.Add(normal);
            uniqueToInitial.Add(initialIndex);
        }
    }

    /// <summary>
    /// Looks up by position, not by index; an unknown position logs a warning and returns 0, which
    /// points at the first unique vertex.
    /// </summary>
    public int GetUniqueIndexFromInitial(Vector3 vertex)
    {
        if (!hashToUnique.ContainsKey(vertex))
        {
            Debug.LogWarning("Missing hash: " + vertex);
            return 0;
        }
        return hashToUnique[vertex];
    }

    public void DigestFrameVertices(JToken data, int frameNumber)
    {
        // A repeated frame number keeps the first data and ignores the new token.
        if (frameMesh.ContainsKey(frameNumber))
        {
            Debug.Log(frameNumber + " already added");
            return;
        }

        // Vertices digested after this call have no entry in this frame.
        Vector3[] frameVertices = new Vector3[uniqueToInitial.Count];

        for (int i = 0; i < uniqueToInitial.Count; ++i)
        {
            // The JSON array is flat x,y,z triples, so original index 4 reads elements 12, 13 and
            // 14.
            int actualIndex = uniqueToInitial[i] * 3;
            frameVertices[i] = new Vector3(
                data["vertices"][actualIndex].ToObject<float>(),
                data["vertices"][actualIndex + 1].ToObject<float>(),
                data["vertices"][actualIndex + 2].ToObject<float>());
        }

        frameMesh.Add(frameNumber, frameVertices);
    }

    public Vector3[] GetMeshAtFrame(int frame)
    {
        if (!frameMesh.ContainsKey(frame))
        {
            // Falls back to the undeformed positions, as a new array built from vertexList.
            return this.Vertices;
        }

        return frameMesh[frame];
    }

    /// <summary>
    /// The target array needs room for offset plus the stored frame length; each point is moved by
    /// the TRS matrix with no projective divide.
    /// </summary>
    public void UpdateVertices(ref Vector3[] vertices, int offset, int frame, Matrix4x4 TRS)
    {
        Vector3[] frameData = GetMeshAtFrame(frame);

        for (int i = 0; i < frameData.Length; ++i)
        {
            vertices[offset + i] = TRS.MultiplyPoint3x4(frameData[i]);
        }
    }
}
