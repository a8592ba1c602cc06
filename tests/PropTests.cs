/*
 * Tests a prop: a textured quad scaled to its picture, animated frames stepped by their delays,
 * always-on-top material settings, billboarding, and a drag that shows a PropImage and then pastes
 * the prop onto the mesh under the pointer. The drag helper presses the pointer on the prop, runs
 * one frame, holds any keys and calls the pointer handlers directly. Release lifts the button and
 * runs a frame, and that frame ends the drag.
 */
using UnityEngine.EventSystems;
using VSeeFace;

public class PropTests : SceneTest
{
	static Prop Prop => Get<Prop>("Prop");
	static PropImage Image => Prop.propImage;
	static Transform Quad => Program.objects["Quad"].transform;
	/// <summary>
	/// This reads material rather than sharedMaterial, so the assertions see the renderer's own
	/// copy.
	/// </summary>
	static Material QuadMaterial => Quad.GetComponent<MeshRenderer>().material;

	// Presses a button on the prop and begins dragging it, holding the keys given.
	static void BeginDrag(PointerEventData.InputButton button = PointerEventData.InputButton.Left, params KeyCode[] keys)
	{
		Host.Pointer(330, 250, true);
		Frames(1);
		Host.Press(keys);
		Prop.OnPointerDown(new PointerEventData { button = button });
		Prop.OnBeginDrag(new PointerEventData { button = button });
	}

	static void Release(float x, float y)
	{
		Host.Pointer(x, y, false);
		Frames(1);
	}

	[Fact]
	public void InitShowsThePictureAtItsAspectAndAnimatedFramesStepByTheirDelays()
	{
		Start();
		Assert.Equal("Blank", QuadMaterial.GetTexture("_MainTex").name);
		Assert.Equal(new Vector3(2, 1, 1), Quad.localScale);
		Prop.animatedTextures = new List<Prop.ImageDelay> { new Prop.ImageDelay(new Texture2D(1, 1) { name = "A" }, 0.05f), new Prop.ImageDelay(new Texture2D(1, 1) { name = "B" }, 0.05f) };
		string[] shown = new string[4];
		for (int i = 0; i < 4; i++)
		{
			Frames(1);
			shown[i] = QuadMaterial.GetTexture("_MainTex").name;
		}
		Assert.Equal(new[] { "B", "B", "A", "A" }, shown);
	}

	[Fact]
	public void AlwaysOnTopTurnsTheDepthTestOffAndBack()
	{
		Start();
		Prop.AlwaysOnTop = true;
		// 0 and 2 are CompareFunction.Disabled and Less. The render queue goes to 5000 and back to
		// -1.
		Assert.Equal(0, QuadMaterial.GetInt("_ZTest"));
		Assert.Equal(5000, QuadMaterial.renderQueue);
		Prop.AlwaysOnTop = false;
		Assert.Equal(2, QuadMaterial.GetInt("_ZTest"));
		Assert.Equal(-1, QuadMaterial.renderQueue);
	}

	[Fact]
	public void DraggingShowsTheImageAndReleasingPastesOntoTheMeshHit()
	{
		Start();
		Image.pastedDistance = 3;
		BeginDrag();
		Assert.True(Image.gameObject.activeSelf);
		// The image sits 10 pixels left of and below the pointer at (330, 250); the same offset
		// puts it at (190, 290) for the pointer at (200, 300).
		Assert.Equal(new Vector3(320, 240, 1.5f), Image.transform.position);
		Assert.Equal(new Vector3(2, 2, 2), Image.transform.localScale);
		Assert.Null(Prop.transform.parent);
		Assert.Equal(5000, QuadMaterial.renderQueue);
		Host.Pointer(200, 300);
		Frames(1);
		Assert.Equal(new Vector3(190, 290, 1.5f), Image.transform.position);
		Release(200, 300);
		Assert.False(Image.gameObject.activeSelf);
		Assert.Equal("Body", Prop.transform.parent.gameObject.name);
		Vector3 onScreen = Camera.main.WorldToScreenPoint(Prop.transform.position);
		Assert.Equal(190, onScreen.x, 2);
		Assert.Equal(290, onScreen.y, 2);
		// The pasted prop lands where the image was shown, 1.9 to 1.96 units from the camera. Its
		// forward points back along the ray through the release point, giving a dot product of -1.
		Assert.InRange(onScreen.z, 1.9f, 1.96f);
		Assert.Equal(-1, Vector3.Dot(Prop.transform.forward, Camera.main.ScreenPointToRay(new Vector3(200, 300, 0)).direction), 3);
		Assert.Equal(2.12f, Quad.localScale.x, 2);
		Assert.Equal(0.93f, Quad.localScale.y, 2);
	}

	[Fact]
	public void PastingOnASkinnedMeshPicksTheHeaviestBoneOfTheVertexHit()
	{
		Start();
		BeginDrag();
		Release(520, 340);
		Assert.Equal("Neck", Prop.transform.parent.gameObject.name);
		BeginDrag();
		// A release at (520, 340) parents the prop to Neck and one at (330, 340) to Spine, the
		// heaviest bone of each vertex hit.
		Release(330, 340);
		Assert.Equal("Spine", Prop.transform.parent.gameObject.name);
	}

	[Fact]
	public void ADragWithAModifierOrAnotherButtonIsIgnoredAndAMissPastesNothing()
	{
		Start();
		BeginDrag(PointerEventData.InputButton.Left, KeyCode.LeftControl);
		BeginDrag(PointerEventData.InputButton.Right);
		Assert.False(Image.gameObject.activeSelf);
		Host.Pointer(10, 10);
		// Neither a Control-held drag nor a right-button drag shows the image, and ending a drag
		// over nothing returns false and leaves the prop unparented.
		Assert.False(Prop.EndDrag());
		Assert.Null(Prop.transform.parent);
	}

	[Fact]
	public void ABillboardTurnsToTheCameraNarrowedByItsAngle()
	{
		Start();
		Prop.billboard = true;
		Prop.transform.rotation = Quaternion.Euler(0, 120, 0);
		Frames(1);
		Assert.Equal(-1, Quad.forward.z, 3);
		// Facing the camera turns the quad's forward to -z, and its width of 2 shrinks to 2·√0.5 ≈
		// 1.414.
		Assert.Equal(2 * MathF.Sqrt(0.5f), Quad.localScale.x, 3);
	}
}
