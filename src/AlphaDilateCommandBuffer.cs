using UnityEngine;

/// <summary>
/// The camera's alpha-dilate pass: its settings go to the pass's material, whose drawing is the
/// renderer's.
/// </summary>
public class AlphaDilateCommandBuffer : MonoBehaviour
{
	public Material material;
	/// <summary>
	/// Face points near each edge: x low y, y high y, z high x, w low x.
	/// </summary>
	public Vector4 guardian;

	public void SetRescuePixels(bool rescue)
	{
		material.SetInt("_RescuePixels", rescue ? 1 : 0);
	}

	void LateUpdate()
	{
		material.SetVector("_Guardian", guardian);
	}
}
