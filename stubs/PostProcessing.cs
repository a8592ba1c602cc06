// Stand-in for Unity's post-processing stack (not its code): a profile holding effect settings
// and the layer and volume components. The effects' drawing is the renderer's.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
	/// <summary>
	/// Holds only the value, unlike the post-processing stack's ParameterOverride, which also has
	/// an overrideState flag and an Override method.
	/// </summary>
	public class ParameterOverride<T>
	{
		public T value;
		public override string ToString() => value?.ToString();
	}

	public class PostProcessEffectSettings
	{
		public bool active = true;
	}

	public class PostProcessProfile
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		/// <summary>
		/// A second effect of the same type is simply appended here, where the stack's AddSettings
		/// throws because each type may appear only once.
		/// </summary>
		public T AddSettings<T>() where T : PostProcessEffectSettings, new()
		{
			T s = new T();
			settings.Add(s);
			return s;
		}

		public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
	}

	public class PostProcessLayer : MonoBehaviour
	{
		public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }
		public Antialiasing antialiasingMode;
	}

	public class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile sharedProfile;
	}

	public enum AmbientOcclusionQuality { Lowest, Low, Medium, High, Ultra }

	public enum KernelSize { Small, Medium, Large, VeryLarge }

	public class Bloom : PostProcessEffectSettings
	{
		public ParameterOverride<float> intensity = new(), threshold = new(), diffusion = new(), bloomAlpha = new();
		public ParameterOverride<Color> color = new();
		public ParameterOverride<bool> fixAlpha = new();
	}

	public class AmbientOcclusion : PostProcessEffectSettings
	{
		public ParameterOverride<float> intensity = new(), radius = new();
		public ParameterOverride<Color> color = new();
		public ParameterOverride<AmbientOcclusionQuality> quality = new();
	}

	public class LensDistortion : PostProcessEffectSettings
	{
		public ParameterOverride<float> intensity = new(), intensityX = new(), intensityY = new(), centerX = new(), centerY = new(), scale = new();
	}

	public class ChromaticAberration : PostProcessEffectSettings
	{
		public ParameterOverride<float> intensity = new();
	}

	public class ColorGrading : PostProcessEffectSettings
	{
		public ParameterOverride<float> temperature = new(), tint = new(), hueShift = new(), saturation = new(), brightness = new(), contrast = new();
	}

	public class Grain : PostProcessEffectSettings
	{
		public ParameterOverride<bool> fixAlpha = new(), colored = new();
		public ParameterOverride<float> intensity = new(), size = new(), lumContrib = new(), grainAlpha = new();
	}

	public class DepthOfField : PostProcessEffectSettings
	{
		public ParameterOverride<float> focusDistance = new(), aperture = new(), focalLength = new();
		public ParameterOverride<KernelSize> kernelSize = new();
	}
}
