// Stand-in for the Unity engine's modules (not Unity's code): clock, input, camera, meshes and
// materials, animation, audio, the profiler capture and the inspector's attributes. Drawing is
// the renderer's and is not done here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		// One fixed step a frame.
		public static float deltaTime => 0.02f;
		public static int frameCount { get; internal set; }
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = "data";
	}

	public enum KeyCode { P, LeftAlt, RightAlt, LeftControl, RightControl }

	// Held keys, the pointer and its left button, as the host set them; Down and Up hold for one frame.
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static bool button, lastButton, buttonUp;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetMouseButtonUp(int b) => b == 0 && buttonUp;
	}

	public class WaitForEndOfFrame
	{
	}

	// A pinhole camera looking down its transform's forward axis; screen y points up.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int pixelWidth = 640, pixelHeight = 480;
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
		float Focal => pixelHeight / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(transform.position, transform.rotation * new Vector3(p.x - pixelWidth / 2f, p.y - pixelHeight / 2f, Focal));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(pixelWidth / 2f + v.x * Focal / v.z, pixelHeight / 2f + v.y * Focal / v.z, v.z);
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	// Keeps what is set on it; the shader that would read it is the renderer's.
	public class Material : Object
	{
		public int renderQueue = -1;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
			properties = new Dictionary<string, object>(source.properties);
		}

		public void SetTexture(string n, Texture t) => properties[n] = t;
		public Texture GetTexture(string n) => (Texture)properties.GetValueOrDefault(n);
		public void SetInt(string n, int v) => properties[n] = v;
		public int GetInt(string n) => (int)properties.GetValueOrDefault(n, 0);
		public void SetVector(string n, Vector4 v) => properties[n] = v;
		public Vector4 GetVector(string n) => (Vector4)properties.GetValueOrDefault(n, new Vector4());
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		Material own;

		// The first read gives this renderer its own copy.
		public Material material => own ??= sharedMaterial = new Material(sharedMaterial);
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public int vertexCount => vertices.Length;
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public enum HumanBodyBones { Jaw }

	// A bone is the transform under the animator's object named as the bone.
	public class Animator : Behaviour
	{
		public Transform GetBoneTransform(HumanBodyBones bone) => transform.FindByName(bone.ToString());
	}

	public class AnimationClip : Object
	{
		public float length => keys.Values.Select(c => c.Keys[^1]).DefaultIfEmpty().Max();
		readonly Dictionary<string, SortedList<float, Quaternion>> keys = new Dictionary<string, SortedList<float, Quaternion>>();

		// The host's way to key a bone's local rotation (not Unity's, whose clips are assets).
		public void SetRotationKey(string bone, float time, Quaternion rotation)
		{
			if (!keys.ContainsKey(bone)) keys[bone] = new SortedList<float, Quaternion>();
			keys[bone][time] = rotation;
		}

		// Sets each keyed bone under go to its rotation at time, blended between the keys around it.
		public void SampleAnimation(GameObject go, float time)
		{
			foreach (var (bone, curve) in keys)
			{
				int next = Math.Min(curve.Keys.Count(k => k <= time), curve.Count - 1), prev = Math.Max(next - 1, 0);
				float span = curve.Keys[next] - curve.Keys[prev];
				float t = span > 0 ? Math.Clamp((time - curve.Keys[prev]) / span, 0, 1) : 0;
				go.transform.FindByName(bone).localRotation = Quaternion.Lerp(curve.Values[prev], curve.Values[next], t);
			}
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public bool isReadyToPlay => true;
	}

	// Plays for the clip's length in stand-in time; no sound is made.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float startedAt = -1;
		public bool isPlaying => startedAt >= 0 && Time.time < startedAt + clip.length;
		public void Play() => startedAt = Time.time;
		public void Stop() => startedAt = -1;
	}

	// Reads a local file at once.
	public class WWW : IDisposable
	{
		readonly byte[] data;

		public WWW(string url)
		{
			// "file:///" + "/tmp/a.wav" puts the first folder of the path in the host part.
			Uri u = new Uri(url);
			data = File.ReadAllBytes(u.IsUnc ? "/" + u.Host + Uri.UnescapeDataString(u.AbsolutePath) : u.LocalPath);
		}

		// A WAV file's length is its sample data's size over the byte rate in its fmt chunk.
		public AudioClip GetAudioClip()
		{
			int byteRate = 0, size = 0;
			for (int i = 12; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
			{
				string id = Encoding.ASCII.GetString(data, i, 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(data, i + 16);
				if (id == "data") size = BitConverter.ToInt32(data, i + 4);
			}
			return new AudioClip { length = (float)size / byteRate };
		}

		public void Dispose()
		{
		}
	}

	// Editor drawing: nothing is drawn here.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class MinAttribute : Attribute { public MinAttribute(float min) { } }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Rendering
{
	public enum CompareFunction { Disabled = 0, Less = 2 }
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static string logFile;
		public static bool enableBinaryLog, enabled;

		// Stands in for the capture: a line a frame to logFile while enabled with enableBinaryLog.
		internal static void WriteFrame()
		{
			if (enabled && enableBinaryLog) File.AppendAllText(logFile, "frame " + Time.frameCount + "\n");
		}
	}
}

// Imported by src/ and unused: a namespace needs a type to be imported.
namespace UnityEngine.Networking
{
	internal class Unused { }
}

namespace UnityEngine.SceneManagement
{
	internal class Unused { }
}
