// The start: it does the engine's part. It builds the scene that a scene file would hold, wires
// the scripts' fields, then carries out host events read from standard input, one a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using OpenSee;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using VSeeFace;

/// <summary>
/// Holds the scene as a name-to-object map shared by Build and the event commands, plus the
/// commands that drive it; every object is reached by the unique name Make gave it.
/// </summary>
public static class Program
{
	/// <summary>
	/// Every object Make creates, by name; call, set and print look their target up here, so an
	/// unknown name throws KeyNotFoundException, which Main prints like any other failure.
	/// </summary>
	public static Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	/// <summary>
	/// Without an argument the data folder is data, relative to the working directory. Each input
	/// line runs on its own, so a failing line prints its error and the loop goes on; end of input
	/// quits, which sends OnApplicationQuit and tears the scene down.
	/// </summary>
	public static void Main(string[] args)
	{
		Build(args.Length > 0 ? args[0] : "data");
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try
			{
				Execute(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("cannot do \"" + line + "\": " + e.Message);
			}
		}
		Host.Quit();
	}

	// A file of this repository, from the build folder (bin/Debug/net10.0) of example/ or tests/.
	public static string Repo(string path) => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../..", path));

	// Objects are made inactive, as in a scene being loaded, and wake once their fields are wired.
	static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		GameObject g = new GameObject(name, components);
		// Only roots are deactivated; a child stays active itself and is inactive only through its
		// root, so switching the root on later wakes the whole tree.
		if (parent == null) g.SetActive(false);
		// With false the local position stays as it is, still zero, so positions set after this
		// are relative to the parent.
		g.transform.SetParent(parent, false);
		objects[name] = g;
		return g;
	}

	/// <summary>
	/// A quad one unit tall at z 2, spanning x from left to right; triangles 0,1,2 and 0,2,3 wind
	/// the same way, so Quad(-1, 0) covers the model's left half and Quad(0, 1) its right.
	/// </summary>
	static Mesh Quad(float left, float right)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(left, -0.5f, 2), new Vector3(right, -0.5f, 2), new Vector3(right, 0.5f, 2), new Vector3(left, 0.5f, 2) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return mesh;
	}

	/// <summary>
	/// Bone 0 (Spine) gets weight spine and bone 1 (Neck) the rest: Weights(0.6f) gives 0.6 Spine
	/// and 0.4 Neck. boneIndex0 is not set here.
	/// </summary>
	static BoneWeight Weights(float spine) => new BoneWeight { boneIndex1 = 1, weight0 = spine, weight1 = 1 - spine };

	/// <summary>
	/// The whole scene is built inactive and wired first, then the roots are switched on, so every
	/// Awake and OnEnable finds its fields already set.
	/// </summary>
	public static void Build(string dataFolder)
	{
		// VSFConfig writes config.ini into this folder, so it has to exist before any setting is
		// saved.
		Directory.CreateDirectory(dataFolder);
		Host.SetDataFolder(Path.GetFullPath(dataFolder));
		objects.Clear();

		// The camera at the origin looks down z at the model, 2 units away.
		GameObject cameraObject = Make("Camera");
		cameraObject.AddComponent<Camera>();
		AlphaDilateCommandBuffer alphaDilate = cameraObject.AddComponent<AlphaDilateCommandBuffer>();
		alphaDilate.material = new Material { name = "AlphaDilate" };
		// This layer becomes PostProcessingSetup's only layer below.
		PostProcessLayer layer = cameraObject.AddComponent<PostProcessLayer>();

		GameObject postProcessing = Make("PostProcessing");
		PostProcessProfile profile = new PostProcessProfile();
		// One settings object per effect type, so GetSetting<T> finds each of them.
		profile.AddSettings<Bloom>();
		profile.AddSettings<AmbientOcclusion>();
		profile.AddSettings<LensDistortion>();
		profile.AddSettings<ChromaticAberration>();
		profile.AddSettings<ColorGrading>();
		profile.AddSettings<Grain>();
		profile.AddSettings<BWEffect>();
		profile.AddSettings<DepthOfField>();
		PostProcessVolume volume = postProcessing.AddComponent<PostProcessVolume>();
		volume.sharedProfile = profile;
		PostProcessingSetup setup = postProcessing.AddComponent<PostProcessingSetup>();
		setup.layers = new[] { layer };
		setup.volume = volume;
		setup.profile = profile;
		setup.alphaDilate = alphaDilate;
		// SettingInitializer calls SettingInit on Start, during the first frame after activation,
		// once every component has woken.
		postProcessing.AddComponent<SettingInitializer>();

		GameObject tracker = Make("Tracker");
		OpenSee.OpenSee openSee = tracker.AddComponent<OpenSee.OpenSee>();
		OpenSeeLauncher launcher = tracker.AddComponent<OpenSeeLauncher>();
		// The tracker is the repository's script, fed a text file instead of a camera;
		// StartTracker passes both paths, with openSee's address and port, as command-line
		// arguments.
		launcher.exePath = Repo("stubs/facetracker.py");
		launcher.captureSource = Repo("example/face.txt");
		launcher.openSee = openSee;
		SwitchTrackerOptions options = tracker.AddComponent<SwitchTrackerOptions>();
		options.openSeeLauncher = launcher;
		// The options start from the launcher's source, so ApplySettings changes nothing until one
		// of them is set.
		options.captureSource = launcher.captureSource;
		AliveWatch aliveWatch = tracker.AddComponent<AliveWatch>();
		aliveWatch.openSee = openSee;
		aliveWatch.openSeeLauncher = launcher;
		aliveWatch.switchTrackerOptions = options;
		aliveWatch.alphaDilateCommandBuffer = alphaDilate;
		// The four guardians are children of Tracker, named in the order of the x, y, z and w
		// edges of AlphaDilateCommandBuffer.guardian.
		aliveWatch.guardians = new[] { "GuardianLowY", "GuardianHighY", "GuardianHighX", "GuardianLowX" }.Select(n => Make(n, tracker.transform)).ToArray();
		aliveWatch.error = Make("Error", tracker.transform);
		// As a child, Error would wake with Tracker; switching it off itself keeps it hidden.
		aliveWatch.error.SetActive(false);

		GameObject audio = Make("Audio");
		AudioPlayer player = audio.AddComponent<AudioPlayer>();
		player.audioSource = audio.AddComponent<AudioSource>();
		player.openSeeVRMDriver = audio.AddComponent<OpenSeeVRMDriver>();

		Make("Profiler").AddComponent<ProfilerDataLogger>();

		Make("AvatarPreview").AddComponent<AvatarPreview>();
		Button selectButton = Make("SelectButton").AddComponent<Button>();
		// Stays off until AvatarSelect.Select makes it interactable.
		selectButton.interactable = false;
		// AvatarItem is the prefab AvatarList copies for each entry; as a root it is activated
		// with the rest.
		GameObject item = Make("AvatarItem", null, typeof(RectTransform));
		((RectTransform)item.transform).sizeDelta = new Vector2(200, 30);
		item.AddComponent<AvatarSelect>();
		GameObject panel = Make("AvatarPanel");
		panel.AddComponent<ScrollRect>();
		// Anything under AvatarList finds the panel's ScrollRect through GetComponentInParent,
		// which AvatarSelect uses to scroll.
		GameObject listObject = Make("AvatarList", panel.transform, typeof(RectTransform));
		AvatarList list = listObject.AddComponent<AvatarList>();
		listObject.AddComponent<VerticalLayoutGroup>().spacing = 5;
		listObject.AddComponent<AdjustVerticalLayoutSize>();
		GameObject add = Make("Add", listObject.transform, typeof(RectTransform));
		((RectTransform)add.transform).sizeDelta = new Vector2(200, 30);
		add.AddComponent<Button>();
		list.avatarSelectPrefab = item;
		list.buttons = new[] { add };
		list.selectButton = selectButton;

		// Body is the left half of the model, Head the right half, skinned to Spine and Neck.
		GameObject model = Make("Model");
		// RaycastMesh tests Body's MeshFilter mesh and Head's skinned mesh, both at z 2 in front
		// of the camera.
		model.AddComponent<MeshRaycaster>();
		GameObject body = Make("Body", model.transform);
		body.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		body.AddComponent<MeshFilter>().sharedMesh = Quad(-1, 0);
		SkinnedMeshRenderer head = Make("Head", model.transform).AddComponent<SkinnedMeshRenderer>();
		head.sharedMaterial = new Material();
		head.sharedMesh = Quad(0, 1);
		// One weight per quad vertex, in Quad's order: bottom-left all Spine, bottom-right 0.6,
		// top-right 0.2, top-left 0.5.
		head.sharedMesh.boneWeights = new[] { Weights(1), Weights(0.6f), Weights(0.2f), Weights(0.5f) };
		head.bones = new[] { Make("Spine", model.transform).transform, Make("Neck", model.transform).transform };
		// Spine sits at the middle of the head quad's bottom edge and Neck at the middle of its
		// top edge, in model space.
		head.bones[0].localPosition = new Vector3(0.5f, -0.5f, 2);
		head.bones[1].localPosition = new Vector3(0.5f, 0.5f, 2);

		GameObject propObject = Make("Prop");
		// The prop stands 1.5 units out, in front of the model at 2, the same as pastedDistance
		// below.
		propObject.transform.localPosition = new Vector3(0, 0, 1.5f);
		Make("Quad", propObject.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Prop prop = propObject.AddComponent<Prop>();
		// 200 by 100, the same size as the PropImage rect.
		prop.spriteTexture = new Texture2D(200, 100) { name = "Blank" };
		GameObject image = Make("PropImage", null, typeof(RectTransform));
		((RectTransform)image.transform).sizeDelta = new Vector2(200, 100);
		prop.propImage = image.AddComponent<PropImage>();
		prop.propImage.prop = prop;
		prop.propImage.pastedDistance = 1.5f;

		GameObject jawRig = Make("JawRig");
		jawRig.AddComponent<Animator>();
		Make("Jaw", jawRig.transform);
		JawOpenClipTest jawTest = jawRig.AddComponent<JawOpenClipTest>();
		jawTest.clip = new AnimationClip { name = "JawOpen" };
		// The clip turns Jaw, found by that name under the rig, from identity at time 0 to 20
		// degrees about x at time 1.
		jawTest.clip.SetRotationKey("Jaw", 0, Quaternion.identity);
		jawTest.clip.SetRotationKey("Jaw", 1, Quaternion.Euler(20, 0, 0));

		GameObject hair = Make("Hair");
		hair.AddComponent<SPCRJointDynamicsPointGrabber>();
		Transform parent = hair.transform;
		SPCRJointDynamicsPoint previous = null;
		// Builds the chain Hair0, Hair1, Hair2, each 0.1 below its parent; only Hair0 is fixed,
		// and each point links to the next as its child, so Hair2 links to none.
		for (int i = 0; i < 3; i++)
		{
			GameObject bone = Make("Hair" + i, parent);
			bone.transform.localPosition = new Vector3(0, -0.1f, 0);
			SPCRJointDynamicsPoint point = bone.AddComponent<SPCRJointDynamicsPoint>();
			point._Index = i;
			point._Depth = i;
			point._IsFixed = i == 0;
			if (previous != null) previous._RefChildPoint = point;
			previous = point;
			parent = bone.transform;
		}

		// The drag image shows only while a prop is dragged.
		foreach (GameObject g in objects.Values.Where(g => g.transform.parent == null && g != image).ToArray())
		{
			// Activating a root sends Awake and OnEnable to it and its active children, in
			// hierarchy order.
			g.SetActive(true);
		}
	}

	public static void Execute(string line)
	{
		// Words are split on single spaces with empty ones dropped, and the first picks the event.
		// Missing words throw IndexOutOfRangeException and bad numbers FormatException, both
		// printed by Main.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0])
		{
			case "frames":
				// frames N runs N frames; zero or a negative count runs none.
				for (int i = int.Parse(w[1]); i > 0; i--)
				{
					Host.Frame();
					// Frames take their step in real time too, so the tracker's packets keep pace.
					Thread.Sleep((int)(Time.deltaTime * 1000));
				}
				break;
			case "key":
				// key A B holds those keys for the next frame only; names must match KeyCode
				// members exactly, case included.
				Host.Press(w.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
				break;
			case "mouse":
				// mouse X Y moves the pointer; a third word of down presses the left button, any
				// other third word releases it, and none leaves it as it was.
				Host.Pointer(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), w.Length > 3 ? w[3] == "down" : null);
				break;
			case "call":
				Call(objects[w[1]], w[2], w.Skip(3).ToArray());
				break;
			case "set":
				// The rest is joined back with single spaces, so a value may contain spaces,
				// though a run of spaces becomes one.
				Set(objects[w[1]], w[2], string.Join(" ", w.Skip(3)));
				break;
			case "print":
				Print(objects[w[1]]);
				break;
			default:
				throw new ArgumentException("no such event: " + w[0]);
		}
	}

	// A public method of one of the object's components, as a button or pointer event calls it.
	static void Call(GameObject g, string method, string[] args)
	{
		// Components are tried in order, and for each, every overload with that name; the first
		// whose parameters take the words is run, and no other.
		foreach (Component c in g.GetComponents<Component>())
		{
			foreach (MethodInfo m in c.GetType().GetMethods().Where(m => m.Name == method && !m.ContainsGenericParameters))
			{
				object[] values = Arguments(m.GetParameters(), args);
				if (values == null) continue;
				// DoNotWrapExceptions lets the method's own exception reach Main, so its message
				// is printed rather than a TargetInvocationException's.
				object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, values, null);
				if (m.ReturnType != typeof(void)) Console.WriteLine(method + ": " + Show(result));
				return;
			}
		}
		throw new MissingMethodException(g.name + " has no method " + method + " taking " + args.Length + " arguments");
	}

	// A PointerEventData parameter gets a left-button event, and one left out its default.
	static object[] Arguments(ParameterInfo[] parameters, string[] args)
	{
		// Parameters take the words left to right, and a PointerEventData takes none. With too few
		// words and no default, or words left over, null rules the overload out: Select(bool)
		// takes ["true"] as [true] but gets null for []. A word that fails to parse throws instead
		// of trying the next overload.
		List<object> values = new List<object>();
		int next = 0;
		foreach (ParameterInfo p in parameters)
		{
			if (p.ParameterType == typeof(UnityEngine.EventSystems.PointerEventData)) values.Add(new UnityEngine.EventSystems.PointerEventData());
			else if (next < args.Length) values.Add(Parse(args[next++], p.ParameterType));
			else if (p.HasDefaultValue) values.Add(p.DefaultValue);
			else return null;
		}
		return next == args.Length ? values.ToArray() : null;
	}

	// A public or serialized field, or a public property, as the inspector or a slider sets it.
	static void Set(GameObject g, string name, string value)
	{
		foreach (Component c in g.GetComponents<Component>())
		{
			// GetField finds private fields of the component's own type, not those declared in its
			// base classes.
			FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
			{
				f.SetValue(c, Parse(value, f.FieldType));
				return;
			}
			// Without flags GetProperty finds only public properties, and one whose setter is not
			// public is skipped.
			PropertyInfo p = c.GetType().GetProperty(name);
			if (p?.SetMethod?.IsPublic == true)
			{
				p.SetValue(c, Parse(value, p.PropertyType));
				return;
			}
		}
		throw new MissingFieldException(g.name + " has no field " + name);
	}

	/// <summary>
	/// Enums parse by member name, everything else through Convert.ChangeType with the invariant
	/// culture, so 0.5 reads the same anywhere; a type string cannot convert to, such as Vector3,
	/// throws InvalidCastException.
	/// </summary>
	static object Parse(string s, Type t) => t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

	static void Print(GameObject g)
	{
		IEnumerable<string> children = Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject.name);
		Console.WriteLine(g.name + (g.activeSelf ? " (active)" : " (inactive)") + ", children: " + string.Join(", ", children));
		foreach (Component c in g.GetComponents<Component>())
		{
			Console.WriteLine("  " + c.GetType().Name);
			// Only public members are listed, minus those of Component and Object, so Behaviour's
			// enabled still shows.
			foreach (MemberInfo m in c.GetType().GetMembers().Where(m => m.DeclaringType != typeof(Component) && m.DeclaringType != typeof(UnityEngine.Object)))
			{
				if (m is FieldInfo f) Console.WriteLine("    " + m.Name + " = " + Show(() => f.GetValue(c)));
				// Indexed properties are skipped, as GetValue would need an index.
				if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) Console.WriteLine("    " + m.Name + " = " + Show(() => p.GetValue(c)));
			}
		}
	}

	/// <summary>
	/// A getter that throws prints its message in parentheses instead of ending the print, since
	/// reflection wraps the exception in TargetInvocationException.
	/// </summary>
	static string Show(Func<object> get)
	{
		try
		{
			return Show(get());
		}
		catch (TargetInvocationException e)
		{
			return "(" + e.InnerException.Message + ")";
		}
	}

	/// <summary>
	/// Unity objects print by name, and a destroyed one as null through their ==; string is matched
	/// before IEnumerable, or it would print as its characters; collections print their items in
	/// brackets, recursively.
	/// </summary>
	static string Show(object v) => v switch
	{
		null => "null",
		UnityEngine.Object o => o == null ? "null" : o.name,
		string s => s,
		IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]",
		IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
		_ => v.ToString()
	};
}
