/*
 * Selecting an item records it as the shared current choice, enables the shared select button,
 * previews its file and can scroll its list to the end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the avatar list.
/// </summary>
public class AvatarSelect : MonoBehaviour
{
	public static Button selectButton;
	public static AvatarSelect selectedAvatar;
	public string filename;

	public void Select(bool scrollDown)
	{
		selectedAvatar = this;
		selectButton.interactable = true;
		AvatarPreview.instance.LoadAvatar(filename);
		if (scrollDown)
		{
			GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 0;
		}
	}
}
