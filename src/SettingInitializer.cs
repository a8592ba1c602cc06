using System.Linq;
using UnityEngine;

/// <summary>
/// Calls SettingInit on every ISettingInit in the scene when the scene starts.
/// </summary>
public class SettingInitializer : MonoBehaviour
{
	void Start()
	{
		foreach (ISettingInit setting in FindObjectsOfType<MonoBehaviour>().OfType<ISettingInit>())
		{
			setting.SettingInit();
		}
	}
}
