
/// <summary>
/// Tests four player tools: looped playback of a WAV file with the lip-sync driver's flags,
/// profiler captures toggled with Left Alt and P, a jaw clip sampled at a fraction of its length,
/// and the hair grabber's enabled state. Each test starts the scene, advances fixed 0.02-second
/// frames and checks the components on named objects.
/// </summary>
public class PlayerToolsTests : SceneTest
{
	// One second of silence: a fmt chunk of 8000 bytes a second, then 8000 bytes of data.
	static byte[] Wav() => [.. "RIFF\0\0\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0\x40\x1f\0\0\x40\x1f\0\0\x01\0\x08\0data\x40\x1f\0\0"u8, .. new byte[8000]];

	[Fact]
	public void PlayRepeatsTheFileThreeSecondsAfterEachEnd()
	{
		Start();
		AudioSource source = Get<AudioSource>("Audio");
		OpenSeeVRMDriver driver = Get<OpenSeeVRMDriver>("Audio");
		File.WriteAllBytes(DataFile("a b.wav"), Wav());
		Get<AudioPlayer>("Audio").Play(DataFile("a b.wav"));
		Frames(1);
		Assert.True(driver.useCanned && driver.initializeLipSync);
		Assert.Equal(1, source.clip.length, 3);
		bool[] playing = new bool[5];
		// 2.9 s, 3.1 s, 4.3 s (it has ended), 6.3 s and 7.3 s after loading.
		int[] steps = { 145, 10, 60, 100, 50 };
		for (int i = 0; i < steps.Length; i++)
		{
			Frames(steps[i]);
			playing[i] = source.isPlaying;
		}
		// The clip lasts 1 s and plays from 3 s to 4 s. The next play comes 3 s after that end, at
		// 7 s, so only the 3.1 s and 7.3 s samples are playing.
		Assert.Equal(new[] { false, true, false, false, true }, playing);
		Get<AudioPlayer>("Audio").Stop();
		Assert.False(source.isPlaying || driver.useCanned || driver.initializeLipSync);
	}

	[Fact]
	public void LeftAltWithPCaptures300FramesAndAgainCutsItShort()
	{
		Start();
		Host.Press(KeyCode.P);
		Frames(2);
		// P without Alt starts nothing. After this press, the 310 frames let the first capture
		// stop on its own at 300 lines.
		Host.Press(KeyCode.LeftAlt, KeyCode.P);
		Frames(310);
		Host.Press(KeyCode.LeftAlt, KeyCode.P);
		Frames(10);
		Host.Press(KeyCode.LeftAlt, KeyCode.P);
		Frames(5);
		string[] logs = Directory.GetFiles(data, "profilerData*.log").Order().ToArray();
		// The later logs hold 10 and 5 lines, which are the frames run before the next press and
		// before the test ends.
		Assert.Equal(new[] { "profilerData1.log", "profilerData3.log", "profilerData4.log" }, logs.Select(Path.GetFileName));
		Assert.Equal(new[] { 300, 10, 5 }, logs.Select(f => File.ReadAllLines(f).Length));
	}

	[Fact]
	public void TheJawHoldsTheClipAtTheNormalizedTime()
	{
		Start();
		JawOpenClipTest test = Get<JawOpenClipTest>("JawRig");
		test.clip.SetRotationKey("Jaw", 1, Quaternion.Euler(10, 0, 0));
		test.clip.SetRotationKey("Jaw", 2, Quaternion.Euler(20, 0, 0));
		// 0.5 of the clip's 2-second length is 1 s, which is the key at 10 degrees. A rotation of
		// 10 degrees about x has x = sin 5°, the value asserted.
		test.time = 0.5f;
		Frames(1);
		// Half way through the 2-second clip to 20 degrees about x.
		Assert.Equal(MathF.Sin(5f * MathF.PI / 180), Program.objects["Jaw"].transform.localRotation.x, 3);
	}

	[Fact]
	public void TheGrabberIsEnabledOnlyWhileItAndItsSwitchAreOn()
	{
		Start();
		SPCRJointDynamicsPointGrabber grabber = Get<SPCRJointDynamicsPointGrabber>("Hair");
		Assert.Same(grabber.transform, grabber.RefTransform);
		Assert.True(grabber.IsEnabled);
		grabber.enabled = false;
		Assert.False(grabber.IsEnabled);
		grabber.enabled = true;
		// The field is switched off through a command string, and IsEnabled turns false even
		// though the component stays enabled.
		Program.Execute("set Hair _IsEnabled false");
		Assert.False(grabber.IsEnabled);
		Assert.Same(Get<SPCRJointDynamicsPoint>("Hair1"), Get<SPCRJointDynamicsPoint>("Hair0")._RefChildPoint);
	}
}
