using UnityEngine;

/// <summary>
/// The tracker options chosen in the tracker settings; ApplySettings hands them to the launcher
/// for its next start.
/// </summary>
public class SwitchTrackerOptions : MonoBehaviour
{
	public OpenSee.OpenSeeLauncher openSeeLauncher;
	public string captureSource = "0";
	public int frameRate = 24;

	public void ApplySettings()
	{
		openSeeLauncher.captureSource = captureSource;
		openSeeLauncher.frameRate = frameRate;
	}
}
