global using UnityEngine;
global using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene on a data folder of its own.
public abstract class SceneTest : IDisposable
{
	protected string data = Directory.CreateTempSubdirectory().FullName;

	protected void Start(int frames = 1)
	{
		Program.Build(data);
		Frames(frames);
	}

	protected string DataFile(string name) => Path.Combine(data, name);
	protected static T Get<T>(string name) => Program.objects[name].GetComponent<T>();

	protected static void Frames(int n)
	{
		for (; n > 0; n--) Host.Frame();
	}

	public void Dispose()
	{
		Host.Quit();
		Directory.Delete(data, true);
	}
}
