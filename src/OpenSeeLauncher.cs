using System.ComponentModel;
using System.Diagnostics;
using UnityEngine;

namespace OpenSee
{
	/// <summary>
	/// Runs the face tracker program as a child process that sends to openSee.
	/// </summary>
	public class OpenSeeLauncher : MonoBehaviour
	{
		public string exePath = "facetracker";
		public string captureSource = "0";
		public int frameRate = 24;
		public OpenSee openSee;
		public bool trackerAlive;
		Process process;

		/// <summary>
		/// Stops a running tracker first; false when the process can't be started.
		/// </summary>
		public bool StartTracker()
		{
			StopTracker();
			ProcessStartInfo info = new ProcessStartInfo(exePath);
			foreach (string arg in new[] { "--ip", openSee.listenAddress, "--port", openSee.listenPort.ToString(), "--capture", captureSource, "--fps", frameRate.ToString() })
			{
				info.ArgumentList.Add(arg);
			}
			try
			{
				process = Process.Start(info);
			}
			catch (Win32Exception)
			{
				return false;
			}
			trackerAlive = true;
			return true;
		}

		public void StopTracker()
		{
			if (process != null && !process.HasExited)
			{
				process.Kill();
				process.WaitForExit();
			}
			process = null;
			trackerAlive = false;
		}

		void Update()
		{
			trackerAlive = process != null && !process.HasExited;
		}

		void OnApplicationQuit()
		{
			StopTracker();
		}
	}
}
