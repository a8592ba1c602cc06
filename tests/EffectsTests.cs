/*
 * Tests the post-processing settings on the PostProcessing object, its PostProcessVolume, the
 * camera's PostProcessLayer and the saved config.ini. SettingInitializer loads the saved fields,
 * and NotifyChange copies them onto the profile and turns the volume and layer on or off. Changes
 * are written to the file after a delay, and ResetBloom writes them at once.
 */
using UnityEngine.Rendering.PostProcessing;

public class EffectsTests : SceneTest
{
	static PostProcessingSetup Setup => Get<PostProcessingSetup>("PostProcessing");
	static PostProcessVolume Volume => Get<PostProcessVolume>("PostProcessing");
	static PostProcessLayer Layer => Get<PostProcessLayer>("Camera");
	string Saved => File.ReadAllText(DataFile("config.ini"));

	[Fact]
	public void SettingInitLoadsTheSavedValuesOnceAndPushesThem()
	{
		// Saved values are lines of the form Class.field=value.
		File.WriteAllText(DataFile("config.ini"), "PostProcessingSetup.bloomIntensity=1.5\n");
		Start(0);
		// With SettingInitializer disabled before the first frame, nothing is loaded and the
		// volume stays off; enabling it runs the load.
		Get<SettingInitializer>("PostProcessing").enabled = false;
		Frames(1);
		Assert.False(Volume.enabled);
		Get<SettingInitializer>("PostProcessing").enabled = true;
		Frames(1);
		Assert.True(Volume.enabled);
		Assert.Equal(1.5f, Setup.profile.GetSetting<Bloom>().intensity.value);
		Setup.bloomIntensity = 0.2f;
		// A second SettingInit keeps the changed 0.2 rather than loading the saved 1.5 again.
		Setup.SettingInit();
		Assert.Equal(0.2f, Setup.bloomIntensity);
	}

	[Fact]
	public void NotifyChangeCopiesTheFieldsOntoTheProfile()
	{
		Start();
		Setup.enabledSMAA = false;
		Setup.enabledDoF = true;
		Setup.rescuePixels = true;
		Setup.ambientOcclusionQuality = 0;
		Setup.dofMaxBlurSize = 1;
		Setup.NotifyChange();
		Assert.True(Volume.enabled && Layer.enabled);
		Assert.Equal(PostProcessLayer.Antialiasing.None, Layer.antialiasingMode);
		Assert.Equal(1, Get<AlphaDilateCommandBuffer>("Camera").material.GetInt("_RescuePixels"));
		Assert.Equal(new Color(0.57f, 0.33f, 0.33f) * 3, Setup.profile.GetSetting<Bloom>().color.value);
		Assert.Equal(AmbientOcclusionQuality.Lowest, Setup.profile.GetSetting<AmbientOcclusion>().quality.value);
		// The two ints are used as indexes: quality 0 gives Lowest and blur size 1 gives Medium.
		// The next test shows that quality 5 and blur size 4 fall outside their arrays.
		Assert.Equal(KernelSize.Medium, Setup.profile.GetSetting<DepthOfField>().kernelSize.value);
		Assert.True(Setup.profile.GetSetting<DepthOfField>().active);
		Setup.enabledDoF = false;
		Setup.NotifyChange();
		// With these switches only, DoF off leaves nothing for the volume or layer to do, so both
		// are disabled; Dot alone turns them back on.
		Assert.False(Volume.enabled || Layer.enabled);
		Setup.enabledDot = true;
		Setup.NotifyChange();
		Assert.True(Volume.enabled && Layer.enabled);
		Assert.True(Setup.profile.GetSetting<BWEffect>().active);
	}

	[Fact]
	public void OutOfRangeQualityOrBlurSizeThrows()
	{
		Start();
		Setup.ambientOcclusionQuality = 5;
		Assert.Throws<IndexOutOfRangeException>(Setup.NotifyChange);
		Setup.ambientOcclusionQuality = 4;
		Setup.dofMaxBlurSize = 4;
		Assert.Throws<IndexOutOfRangeException>(Setup.NotifyChange);
	}

	[Fact]
	public void ChangesAreSavedOnThe62ndFixedStepAfterTheLast()
	{
		Start(100);
		File.Delete(DataFile("config.ini"));
		Setup.bloomIntensity = 1.25f;
		Setup.NotifyChange();
		Frames(30);
		// This second change after 30 frames restarts the wait: 61 frames later there is still no
		// file, and it appears on the 62nd.
		Setup.NotifyChange();
		Frames(61);
		Assert.False(File.Exists(DataFile("config.ini")));
		Frames(1);
		Assert.Contains("PostProcessingSetup.bloomIntensity=1.25\n", Saved);
	}

	[Fact]
	public void ResetPutsItsGroupBackAndSetDefaultsKeepsTheSwitches()
	{
		Start();
		Setup.enabledBloom = true;
		Setup.bloomIntensity = 2;
		Setup.grainSize = 2;
		Setup.ResetBloom(true);
		Assert.Equal(0.5f, Setup.profile.GetSetting<Bloom>().intensity.value);
		// ResetBloom(true) restores intensity 0.5 and saves it without waiting, but leaves
		// grainSize at 2; SetDefaults then resets grainSize to 1 and keeps enabledBloom.
		Assert.Contains("PostProcessingSetup.bloomIntensity=0.5\n", Saved);
		Assert.Equal(2, Setup.grainSize);
		Setup.SetDefaults();
		Assert.Equal(1, Setup.grainSize);
		Assert.True(Setup.enabledBloom);
	}
}
