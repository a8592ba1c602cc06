using UnityEngine;

namespace OpenSee
{
	/// <summary>
	/// One tracked face: the camera frame's size and its 66 landmark points in camera pixels.
	/// </summary>
	public class OpenSeeData
	{
		public Vector2 cameraResolution;
		public Vector2[] points;
	}
}
