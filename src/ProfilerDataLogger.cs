/*
 * Pressing Left Alt+P records a binary profiler log of 300 frames to a numbered file in
 * persistentDataPath.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Profiling;

public class ProfilerDataLogger : MonoBehaviour
{
	private int logNumber = 0;

	void Update()
	{
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.P))
		{
			// A new press stops the running log without resetting the profiler flags, and the next
			// log takes over.
			StopAllCoroutines();
			logNumber += 1;
			StartCoroutine(DataLogger());
		}
	}

	private IEnumerator DataLogger()
	{
		Profiler.logFile = Application.persistentDataPath + "/profilerData" + logNumber + ".log";
		Profiler.enableBinaryLog = true;
		Profiler.enabled = true;
		for (int i = 0; i < 5 * 60; i++)
		{
			yield return new WaitForEndOfFrame();
			if (!Profiler.enabled)
			{
				Profiler.enabled = true;
			}
		}
		// A finished log bumps the number again, so after one completed log the next file is
		// profilerData3.
		logNumber += 1;
		Profiler.enableBinaryLog = false;
		Profiler.enabled = false;
	}
}
