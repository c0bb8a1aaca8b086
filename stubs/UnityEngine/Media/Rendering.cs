// Stand-in for Unity's RenderSettings, DynamicGI, GL and Gizmos (engine not available here): settings are kept, drawing does nothing.
namespace UnityEngine
{
    /// <summary>
    /// Settings are only stored, and every GL and Gizmos call has an empty body, so nothing is
    /// drawn and DynamicGI.UpdateEnvironment recomputes no lighting, unlike Unity.
    /// </summary>
    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment()
        {
        }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color c)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
        {
        }
    }
}
