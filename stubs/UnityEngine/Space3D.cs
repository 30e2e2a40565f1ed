// Stand-in for Unity's 3D types as far as the design scene's scripts use them: planes, rays,
// raycast hits, quaternions, renderers, meshes and colliders. Nothing is rendered; values are held
// and computed (Physics.Raycast tests colliders' shapes through their transforms, rule 10).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal;
            distance = -(inNormal.x * inPoint.x + inNormal.y * inPoint.y + inNormal.z * inPoint.z);
        }
    }

    /// <summary>A rotation held as Euler angles (degrees).</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
        /// <summary>Rotates the point (about y, then x, then z as Unity's order z-x-y applies).</summary>
        public static Vector3 operator *(Quaternion q, Vector3 p)
        {
            float r = q.eulerAngles.z * (float)System.Math.PI / 180, c = (float)System.Math.Cos(r), s = (float)System.Math.Sin(r);
            p = new Vector3(p.x * c - p.y * s, p.x * s + p.y * c, p.z);
            r = q.eulerAngles.x * (float)System.Math.PI / 180; c = (float)System.Math.Cos(r); s = (float)System.Math.Sin(r);
            p = new Vector3(p.x, p.y * c - p.z * s, p.y * s + p.z * c);
            r = q.eulerAngles.y * (float)System.Math.PI / 180; c = (float)System.Math.Cos(r); s = (float)System.Math.Sin(r);
            return new Vector3(p.x * c + p.z * s, p.y, -p.x * s + p.z * c);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;
    }

    /// <summary>As Unity's, a base class: GetComponent&lt;Collider&gt; finds one, it never adds one.</summary>
    public abstract class Collider : Component
    {
        /// <summary>World bounds: the box around the collider's shape through the whole transform (the parents' position, rotation and scale).</summary>
        public abstract Bounds bounds { get; }

        /// <summary>Where the ray first meets the collider's shape, as the distance along it.</summary>
        internal abstract bool Hit(Ray ray, out float distance);

        /// <summary>The world bounds for the player's tree, to the millimetre.</summary>
        internal string Span()
        {
            Bounds b = bounds;
            return $"bounds {Mesh.Mm(b.min)}..{Mesh.Mm(b.max)}";
        }

        internal static Bounds Around(Vector3[] w)
        {
            Vector3 min = new Vector3(w.Min(v => v.x), w.Min(v => v.y), w.Min(v => v.z)), max = new Vector3(w.Max(v => v.x), w.Max(v => v.y), w.Max(v => v.z));
            return new Bounds((min + max) / 2, max - min);
        }
    }

    /// <summary>A collider of a mesh's triangles: a ray hits a triangle that faces it (Unity's raycasts miss back faces).</summary>
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds
        {
            get => Around(sharedMesh.vertices.Select(transform.TransformPoint).ToArray());
        }

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = float.MaxValue;
            var w = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
            for (int i = 0; i + 2 < sharedMesh.triangles.Length; i += 3)
            {
                Vector3 a = w[sharedMesh.triangles[i]], b = w[sharedMesh.triangles[i + 1]], c = w[sharedMesh.triangles[i + 2]], n = Mesh.Facing(a, b, c);
                float facing = Dot(n, ray.direction);
                if (facing >= 0) continue;
                float t = Dot(n, a - ray.origin) / facing;
                Vector3 p = ray.origin + ray.direction * t;
                if (t >= 0 && t < distance && Dot(Mesh.Facing(a, b, p), n) >= 0 && Dot(Mesh.Facing(b, c, p), n) >= 0 && Dot(Mesh.Facing(c, a, p), n) >= 0)
                    distance = t;
            }
            return distance < float.MaxValue;
        }

        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        internal override string State() => sharedMesh == null || sharedMesh.vertices.Length == 0 ? null : $"{Span()} {sharedMesh.triangles.Length / 3} triangles";
    }
    /// <summary>A box in the object's own space (center, size), turned, scaled and moved with the object as Unity's.</summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Around(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.Select(i => transform.TransformPoint(center + new Vector3(
            (i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, (i & 4) == 0 ? -size.z / 2 : size.z / 2))).ToArray());

        /// <summary>The slab test in the object's own space, where the box is square to the axes (a point keeps its distance along the ray there).</summary>
        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 origin = transform.InverseTransformPoint(ray.origin), direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            float t0 = 0, t1 = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 }, hi = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
            bool hit = !Enumerable.Range(0, 3).All(i => o[i] > lo[i] && o[i] < hi[i]); // as Unity's, a ray from inside the box misses it
            for (int i = 0; i < 3 && hit; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-9f) { hit = o[i] >= lo[i] && o[i] <= hi[i]; continue; }
                float a = (lo[i] - o[i]) / d[i], e = (hi[i] - o[i]) / d[i];
                t0 = System.Math.Max(t0, System.Math.Min(a, e));
                t1 = System.Math.Min(t1, System.Math.Max(a, e));
                hit = t0 <= t1;
            }
            distance = t0;
            return hit;
        }

        internal override string State() => Span();
    }

    public static class Physics
    {
        /// <summary>The nearest active collider that the ray hits.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (var c in Engine.AllComponents().OfType<Collider>().Where(c => c.gameObject.activeInHierarchy))
                if (c.Hit(ray, out float t) && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * t };
                }
            return best < float.MaxValue;
        }
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>The renderer's own material: as Unity's, the first access copies the shared one (a clone's renderer shares its original's until then).</summary>
        public Material material
        {
            get
            {
                if (mat == null || mat.instanceOf != this)
                    mat = new Material(mat ?? new Material((Shader)null)) { instanceOf = this };
                return mat;
            }
            set => mat = value;
        }
        public Material sharedMaterial { get => mat; set => mat = value; }
        internal override string State() => mat == null ? null : "material " + mat.name + (mat.mainTexture != null ? " texture " + (string.IsNullOrEmpty(mat.mainTexture.name) ? "" : mat.mainTexture.name + " ") + mat.mainTexture.width + "x" + mat.mainTexture.height : "");
    }
    public sealed class MeshRenderer : Renderer { }

    public enum PrimitiveType { Cube = 3 }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        /// <summary>Three vertex indices a triangle; Unity draws a triangle from the side where its corners run clockwise.</summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; private set; } = new Vector3[0];
        /// <summary>The box around the vertices in the mesh's own space (empty for a mesh without them).</summary>
        public Bounds bounds => vertices.Length == 0 ? new Bounds() : Collider.Around(vertices);

        /// <summary>Each vertex's normal: its triangles' facings added up, normalised.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
                for (int k = 0; k < 3; k++)
                    sums[triangles[i + k]] += Facing(vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]]);
            normals = sums.Select(n => n.normalized).ToArray();
        }

        /// <summary>The side a triangle faces (its corners clockwise as seen from there), not normalised.</summary>
        internal static Vector3 Facing(Vector3 a, Vector3 b, Vector3 c) => Vector3.Cross(b - a, c - a);

        /// <summary>A point to the millimetre, as the player's tree shows it.</summary>
        internal static string Mm(Vector3 v) => $"({v.x:0.###}, {v.y:0.###}, {v.z:0.###})";

        /// <summary>A box as Unity's cube primitive and imported models hold it: 4 vertices and 2 triangles a face, facing out, each face's UVs 0..1.</summary>
        internal static Mesh Box(Vector3 min, Vector3 max)
        {
            var mesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24], triangles = new int[36] };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            Vector2[] square = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
            for (int face = 0; face < 6; face++)
            {
                int axis = face / 2, i = (axis + 1) % 3, j = (axis + 2) % 3;
                for (int k = 0; k < 4; k++)
                {   // on the low side the corners (i, j) 00, 01, 11, 10 run clockwise seen from outside; on the high side backwards
                    Vector2 c = square[face % 2 == 0 ? k : 3 - k];
                    var p = new float[3];
                    p[axis] = face % 2 == 0 ? lo[axis] : hi[axis];
                    p[i] = c.x == 0 ? lo[i] : hi[i];
                    p[j] = c.y == 0 ? lo[j] : hi[j];
                    mesh.vertices[face * 4 + k] = new Vector3(p[0], p[1], p[2]);
                    mesh.uv[face * 4 + k] = c;
                }
                for (int n = 0; n < 6; n++)
                    mesh.triangles[face * 6 + n] = face * 4 + new[] { 0, 1, 2, 0, 2, 3 }[n];
            }
            mesh.RecalculateNormals();
            return mesh;
        }
    }
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
        /// <summary>The mesh's world bounds (its vertices through the transforms), its UV range, its triangle count and the side its first
        /// triangle faces in the world (Unity turns the winding of a mirrored object), and a quad's corners with their UVs, for the player's tree.</summary>
        internal override string State()
        {
            if (mesh == null || mesh.vertices.Length == 0) return null;
            var w = mesh.vertices.Select(transform.TransformPoint).ToArray();
            string P(System.Func<IEnumerable<float>, float> f) => Mesh.Mm(new Vector3(f(w.Select(v => v.x)), f(w.Select(v => v.y)), f(w.Select(v => v.z))));
            string state = "bounds " + P(Enumerable.Min) + ".." + P(Enumerable.Max);
            if (mesh.uv.Length > 0)
                state += $" uv ({mesh.uv.Min(v => v.x):0.###}, {mesh.uv.Min(v => v.y):0.###})..({mesh.uv.Max(v => v.x):0.###}, {mesh.uv.Max(v => v.y):0.###})";
            state += " " + mesh.triangles.Length / 3 + " triangles";
            if (mesh.triangles.Length < 3) return state;
            float mirror = 1;
            for (var t = transform; t != null; t = t.parent) if (t.localScale.x * t.localScale.y * t.localScale.z < 0) mirror = -mirror;
            Vector3 n = Mesh.Facing(w[mesh.triangles[0]], w[mesh.triangles[1]], w[mesh.triangles[2]]).normalized * mirror;
            state += $" facing ({n.x:0.##}, {n.y:0.##}, {n.z:0.##})";
            if (mesh.vertices.Length > 4 || mesh.uv.Length != mesh.vertices.Length) return state;
            // a quad's corners in the world with their UVs
            return state + " corners" + string.Join(",", w.Select((v, i) => $" {Mesh.Mm(v)} uv ({mesh.uv[i].x:0.###}, {mesh.uv[i].y:0.###})"));
        }
    }
}
