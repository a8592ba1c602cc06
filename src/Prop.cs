/*
 * Pastes a picture prop into the scene at the point a mouse raycast hits, and can attach it to the
 * mesh or bone that was hit. Init sizes the child sprite to the texture's aspect ratio.
 * OnBeginDrag moves propImage onto the prop's screen position and sizes it to match. EndDrag
 * places the prop on propImage's screen ray and derives the sprite's size from the image's angular
 * extent. Update steps through animated frames, and CalculateScale turns the sprite toward the
 * camera and narrows it at steep viewing angles.
 */
using System.Collections.Generic;
using UnityEngine;
using VSeeFace;
using UnityEngine.EventSystems;

/*
Props are pictures that can be moved around, tilted and pasted within VSeeFace.
Setting the position transform is not supported, use mouse drag.
They can be parented to VRM models.
*/
public class Prop : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler
{
	/// <summary>
	/// Takes precedence over animatedTextures. When it is null, animatedTextures must hold at least
	/// one frame, and its first texture sets the aspect ratio.
	/// </summary>
	public Texture2D spriteTexture;
	private Transform sprite;
	private Material spriteMaterial;
	public bool billboard;
	private bool alwaysOnTop = false;			//Whether the prop should render over something else.
	public float adjustDistance = 0.05f;
	public PropImage propImage;
	/// <summary>
	/// delay is the time in seconds that this frame stays on screen once Update has switched to it.
	/// </summary>
	public class ImageDelay {
		public Texture2D texture;
		public float delay;
		public ImageDelay(Texture2D texture, float delay) {
			this.texture = texture;
			this.delay = delay;
		}
	}
	public List<ImageDelay> animatedTextures;
	public float animDelay = 0;
	public int animIndex = 0;

	public bool AlwaysOnTop {
		get {
			return alwaysOnTop;
		}
		// Changes spriteMaterial at once, so Init must have run before this is set.
		set {
			alwaysOnTop = value;
			UpdateOnTop(alwaysOnTop);
		}
	}

	private bool initialized = false;

	/// <summary>
	/// Callers can run Init themselves before Start; the flag stops it from running twice.
	/// </summary>
	void Start()
	{
		if (!initialized)
		{
			Init();
		}
	}
	public void Init()
	{
		sprite = transform.GetChild(0);
		mainCamera = Camera.main;
		MeshRenderer meshRenderer = sprite.GetComponent<MeshRenderer>();
		// Renderer.material returns this renderer's own material instance, so ZTest and texture
		// changes affect only this prop.
		spriteMaterial = meshRenderer.material;
		Texture spriteTexture;
		if (this.spriteTexture != null) {
			spriteTexture = this.spriteTexture;
		} else {
			spriteTexture = animatedTextures[0].texture;
		}
		spriteMaterial.SetTexture("_MainTex", spriteTexture);
		// A 1920×1080 texture gives an aspect of 1.78, so the sprite becomes 1.78 wide by 1 tall.
		var spriteAspect = (float)spriteTexture.width / spriteTexture.height;
		spriteScale = new Vector3(spriteAspect, 1.0f, 1.0f);
		sprite.localScale = spriteScale;

		initialized = true;
	}

	void UpdateOnTop(bool onTop) {
		if (onTop) {
			spriteMaterial.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Disabled);
			// Queue 5000 draws the sprite after the normal queues, and with depth testing off it
			// shows through everything. Setting renderQueue to -1 in the other branch goes back to
			// the shader's own queue.
			spriteMaterial.renderQueue = 5000;
		} else {
			spriteMaterial.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Less);
			spriteMaterial.renderQueue = -1;
		}
	}
	private bool dragging = false;

	public void StartDrag()
	{
		// A second call during the same drag would unparent and rotate the prop again; this check
		// prevents that.
		if (dragging) return;
		dragging = true;
		// Unparent object from whatever
		transform.parent = null;
		// Allow object to be see-thru stuff
		UpdateOnTop(true);
		// Rotate to "billboard axis"
		transform.rotation = Quaternion.LookRotation(Vector3.forward, transform.up);
	}

	public bool EndDrag()
	{
		dragging = false;
		UpdateOnTop(alwaysOnTop);
		Renderer mr;
		int vIdx;
		float dist;
		mr = MeshRaycaster.Singleton.RaycastMesh(out vIdx, out dist);
		// On a miss the method returns here and the prop keeps its current transform, parent
		// included.
		if (mr == null) return false;

		// Position based off vertex hit by ray mousepos-box
		if (mr is MeshRenderer)
		{
			transform.parent = mr.transform;
		}
		else if (mr is SkinnedMeshRenderer)
		{
			SkinnedMeshRenderer smr = mr as SkinnedMeshRenderer;
			// The vertex index from the raycast is checked against the mesh before it is used to
			// read bone weights.
			if (vIdx < smr.sharedMesh.vertexCount)
			{
				var boneWeight = smr.sharedMesh.boneWeights[vIdx];
				int boneIndex = boneWeight.boneIndex0;
				// A weight wins only when it is strictly larger than the other three, and ties
				// fall back to bone 0. For example, weights (0.3, 0.5, 0.2, 0) choose bone 1,
				// while (0.4, 0.4, 0.2, 0) keep bone 0.
				if (boneWeight.weight1 > boneWeight.weight0
					&& boneWeight.weight1 > boneWeight.weight2
					&& boneWeight.weight1 > boneWeight.weight3)
				{
					boneIndex = boneWeight.boneIndex1;
				}
				else if (boneWeight.weight2 > boneWeight.weight0
					&& boneWeight.weight2 > boneWeight.weight1
					&& boneWeight.weight2 > boneWeight.weight3)
				{
					boneIndex = boneWeight.boneIndex2;
				}
				else if (boneWeight.weight3 > boneWeight.weight0
					&& boneWeight.weight3 > boneWeight.weight1
					&& boneWeight.weight3 > boneWeight.weight2)
				{
					boneIndex = boneWeight.boneIndex3;
				}
				if (boneIndex < smr.bones.Length)
				{
					transform.parent = smr.bones[boneIndex];
				}
			}
		}

		Ray mouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		float d = adjustDistance;
		if (alwaysOnTop)
			d = 0.0f;	//Box and sprite are then at the same position
		// The point stops d short of the hit, on the camera's side. With dist 2 and d 0.05 it lies
		// 1.95 units along the mouse ray.
		Vector3 ballTipAdjusted = mouseRay.origin + mouseRay.direction * (dist - d);
		debugVertex = ballTipAdjusted;

		// Project to propImage line
		var imageRay = mainCamera.ScreenPointToRay(propImage.transform.position);
		// The point is projected onto the ray through propImage's screen position, so the prop
		// sits where the image appeared, at about the depth of the hit.
		transform.position = Vector3.Project(ballTipAdjusted-imageRay.origin, imageRay.direction) + imageRay.origin;
		// Rotate to ray origin (paste was clicked)
		transform.rotation = Quaternion.LookRotation(
			mouseRay.direction*(-1),
			mainCamera.transform.rotation * propImage.transform.up
			);

		// Saved so that the next OnBeginDrag can scale the image by pastedDistance over the prop's
		// current distance.
		propImage.pastedDistance = dist;

		// Calculate localscale
		Ray ray;
		float angle;
		ray = mainCamera.ScreenPointToRay(propImage.RightPoint());
		angle = Vector3.Angle(imageRay.direction, ray.direction);
		// The width is twice the half-width seen at the center-to-edge angle. For example, dist 2
		// and 10° give 2·tan10°·2 ≈ 0.71. The sign carries over any mirroring of the image.
		spriteScale.x = dist * Mathf.Tan(angle * Mathf.Deg2Rad) * 2 *
			Mathf.Sign(propImage.transform.localScale.x);
		ray = mainCamera.ScreenPointToRay(propImage.TopPoint());
		angle = Vector3.Angle(imageRay.direction, ray.direction);
		spriteScale.y = dist * Mathf.Tan(angle * Mathf.Deg2Rad) * 2 *
			Mathf.Sign(propImage.transform.localScale.y);
		
		CalculateScale();
		return true;
	}

	/// <summary>
	/// Holds the last adjusted paste point and is drawn as a small blue gizmo sphere.
	/// </summary>
	Vector3 debugVertex;
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(debugVertex, 0.01f);
	}


	void LateUpdate()
	{
		if (billboard)
		{
			CalculateScale();
		}
	}

	void OnEnable()
	{
		// Puts back the frame at animIndex when the prop is enabled again.
		if (animatedTextures != null) {
			spriteMaterial.SetTexture("_MainTex", animatedTextures[animIndex].texture);
		}
	}

	void Update()
	{
		if (animatedTextures != null && animatedTextures.Count>1) {
			animDelay -= Time.deltaTime;
			// Leftover time carries over because the next delay is added, not assigned. If
			// animDelay is 0.02 and the frame takes 0.05, it drops to -0.03 and then rises to 0.07
			// after a 0.1 delay. At most one frame advances per Update.
			if (animDelay <= 0f) {
				animIndex = (animIndex+1) % animatedTextures.Count;
				spriteMaterial.SetTexture("_MainTex", animatedTextures[animIndex].texture);
				animDelay += animatedTextures[animIndex].delay;
			}
		}
	}

	float propScale = 1.0f;
	void CalculateScale() {
		// Billboarding
		sprite.rotation = Quaternion.LookRotation(
			mainCamera.transform.position - sprite.position,
			transform.up
			);
		// Small angles make the whole thing smaller in depth to fake perspective
		var camV = (mainCamera.transform.position - sprite.position).normalized;
		float dot = Vector3.Dot(transform.forward, camV);
		// The square root softens the narrowing: facing 60° away gives a dot of 0.5 and a width
		// factor of 0.71. Seen from behind, the factor is negative and mirrors the sprite.
		dot = Mathf.Sign(dot) * Mathf.Sqrt(Mathf.Abs(dot));
		sprite.localScale = Vector3.Scale(spriteScale, new Vector3(dot, 1.0f, 1.0f)) * propScale;
	}

	Camera mainCamera;
	private Vector3 offset;
	Vector3 spriteScale;
	
	/* Handling of mouse events */
	public void OnBeginDrag(PointerEventData eventData)
	{
		// Only drag if LMB is clicked and not holding any modifier keys
		// intended for moving/tilting the camera using drag
		if (eventData.button != PointerEventData.InputButton.Left) return;
		// Left-button drags while holding Alt or Ctrl are ignored, so those drags reach the camera
		// instead.
		if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.LeftControl)
		|| Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.RightControl))
			return;

		propImage.transform.position = mainCamera.WorldToScreenPoint(transform.position);

		// Setting the drag image up: set its size
		float dist = (transform.position - mainCamera.transform.position).magnitude;
		// This multiplies the existing scale. A prop pasted at distance 2 and now at 4 halves the
		// image.
		propImage.transform.localScale *= (propImage.pastedDistance / dist);
		propImage.gameObject.SetActive(true);
		propImage.StartDragging(offset);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left) return;
		// The click's screen offset from the prop's center is kept and passed to StartDragging, so
		// the image does not jump under the cursor.
		offset = Input.mousePosition - mainCamera.WorldToScreenPoint(transform.position);	//For propImage
	}
}
