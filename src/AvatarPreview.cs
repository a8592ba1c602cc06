using UnityEngine;

/// <summary>
/// Shows one avatar at a time; loading and drawing the model are the renderer's.
/// </summary>
public class AvatarPreview : MonoBehaviour
{
	public static AvatarPreview instance;
	public const string defaultAvatar = "Cecil";
	/// <summary>
	/// The file shown, defaultAvatar for the bundled one, null for none.
	/// </summary>
	public string shownFile;

	void Awake()
	{
		instance = this;
	}

	public void LoadAvatar(string filename)
	{
		shownFile = filename;
	}

	public void LoadCecil()
	{
		shownFile = defaultAvatar;
	}

	public void RemoveAvatarPreview()
	{
		shownFile = null;
	}
}
