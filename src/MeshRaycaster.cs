using System.Linq;
using UnityEngine;

namespace VSeeFace
{
	/// <summary>
	/// Casts the pointer's ray against the triangles of the scene's meshes.
	/// </summary>
	public class MeshRaycaster : MonoBehaviour
	{
		public static MeshRaycaster Singleton;

		void Awake()
		{
			Singleton = this;
		}

		/// <summary>
		/// Returns the renderer hit nearest, the hit triangle's vertex nearest the hit point and
		/// the distance along the ray; null when nothing is hit.
		/// </summary>
		public Renderer RaycastMesh(out int vIdx, out float dist)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Renderer hit = null;
			vIdx = -1;
			dist = 0;
			foreach (Renderer renderer in FindObjectsOfType<Renderer>())
			{
				Mesh mesh = renderer is SkinnedMeshRenderer skinned ? skinned.sharedMesh : renderer.GetComponent<MeshFilter>()?.sharedMesh;
				if (mesh == null) continue;
				Vector3[] v = mesh.vertices.Select(renderer.transform.TransformPoint).ToArray();
				for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
				{
					int[] triangle = { mesh.triangles[i], mesh.triangles[i + 1], mesh.triangles[i + 2] };
					float d = Intersect(ray, v[triangle[0]], v[triangle[1]], v[triangle[2]]);
					if (d < 0 || (hit != null && d >= dist)) continue;
					Vector3 point = ray.origin + ray.direction * d;
					hit = renderer;
					dist = d;
					vIdx = triangle.OrderBy(t => (v[t] - point).magnitude).First();
				}
			}
			return hit;
		}

		// Moeller-Trumbore: the distance along the ray to the triangle, or -1 when it misses.
		static float Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Mathf.Abs(det) < 1e-8f) return -1;
			Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
			float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det;
			if (u < 0 || w < 0 || u + w > 1) return -1;
			return Vector3.Dot(e2, q) / det;
		}
	}
}
