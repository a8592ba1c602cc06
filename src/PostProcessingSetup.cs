/*
 * Holds the user's post-processing settings as public fields and copies them into a shared
 * PostProcessProfile, its volume and the camera layers. Each Reset method restores one effect's
 * defaults. With notify it applies them through NotifyChange and saves them through SaveBindings.
 * SetDefaults resets every effect without either step. NotifyChange writes all fields into the
 * profile and restarts a countdown, and FixedUpdate calls SaveBindings once more than 60 fixed
 * steps pass with no further change. SettingInit runs InitBindings once, and Start keeps the
 * volume off until that has happened.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public class PostProcessingSetup : VSeeFaceParameterSet, ISettingInit
{
	/// <summary>
	/// NotifyChange enables every layer in this array and sets its antialiasing mode, so each entry
	/// must be assigned.
	/// </summary>
	public PostProcessLayer[] layers;
	public PostProcessVolume volume;
	public PostProcessProfile profile;

	/// <summary>
	/// NotifyChange recomputes this from the other flags, so any value set directly is overwritten
	/// on the next call.
	/// </summary>
	public bool enabledPP = true;

	public bool enabledSMAA = true;

	/// <summary>
	/// Receives rescuePixels on every NotifyChange, so it must be assigned before the first call.
	/// </summary>
	public AlphaDilateCommandBuffer alphaDilate;

	public bool enabledCursed;
	public bool rescuePixels;
	public bool effectApplier;

	/// <summary>
	/// Each private effect field like this one is filled by profile.GetSetting the first time
	/// NotifyChange runs and is reused after that. Assigning a different profile later does not
	/// refresh these cached settings.
	/// </summary>
	private Bloom bloom;
	[Header("Bloom")]
	public bool enabledBloom;
	public bool bloomFixAlpha = true;
	[Range(0, 2)]
	public float bloomIntensity = 0.5f;
	[Range(0, 2)]
	public float bloomThreshold = 1f;
	[Range(0, 10)]
	public float bloomDiffusion = 8f;
	[Range(0, 1)]
	public float bloomColorR = 0.57f;
	[Range(0, 1)]
	public float bloomColorG = 0.33f;
	[Range(0, 1)]
	public float bloomColorB = 0.33f;
	/// <summary>
	/// Scales the whole tint, alpha included, so the result can exceed 1. With the defaults, (0.57,
	/// 0.33, 0.33, 1) × 3 gives (1.71, 0.99, 0.99, 3).
	/// </summary>
	[Range(0, 16)]
	public float bloomColorIntensity = 3f;
	[Range(0.5f, 4)]
	public float bloomAlpha = 1f;

	private AmbientOcclusion ambientOcclusion;
	[Header("Ambient occlusion")]
	public bool enabledAmbientOcclusion;
	[Range(0, 4)]
	public float ambientOcclusionIntensity = 0.1f;
	[Range(0, 0.5f)]
	public float ambientOcclusionRadius = 0.25f;
	/// <summary>
	/// Used as an index into a five-entry array in NotifyChange: 0 is Lowest and 4 is Ultra, so the
	/// default 3 selects High. Values outside 0–4 throw.
	/// </summary>
	[Range(0, 4)]
	public int ambientOcclusionQuality = 3;
	[Range(0, 1)]
	public float ambientOcclusionColorR = 0f;
	[Range(0, 1)]
	public float ambientOcclusionColorG = 0f;
	[Range(0, 1)]
	public float ambientOcclusionColorB = 0f;

	private LensDistortion lensDistortion;
	[Header("Lens distortion")]
	public bool enabledLensDistortion;
	[Range(-100, 100)]
	public float lensDistortionIntensity = 71f;
	[Range(0, 1)]
	public float lensDistortionXMultiplier = 1f;
	[Range(0, 1)]
	public float lensDistortionYMultiplier = 1f;
	[Range(-1, 1)]
	public float lensDistortionCenterX;
	[Range(-1, 1)]
	public float lensDistortionCenterY;
	[Range(0.01f, 5)]
	public float lensDistortionScale = 1f;

	private ChromaticAberration chromaticAberration;
	[Header("Chromatic aberration")]
	public bool enabledChromaticAberration;
	[Range(0, 1)]
	public float chromaticAberrationIntensity = 0.609f;

	private ColorGrading colorGrading;
	[Header("Color grading")]
	public bool enabledColorGrading;
	[Range(-100, 100)]
	public float colorGradingTemperature = 0f;
	[Range(-100, 100)]
	public float colorGradingTint = 0f;
	[Range(-180, 180)]
	public float colorGradingHue = 0f;
	[Range(-100, 100)]
	public float colorGradingSaturation = 0f;
	[Range(-100, 100)]
	public float colorGradingBrightness = 0f;
	[Range(-100, 100)]
	public float colorGradingContrast = 0f;

	private Grain grain;
	[Header("Grain")]
	public bool enabledGrain;
	public bool grainFixAlpha;
	public bool grainColored;
	[Range(0, 1)]
	public float grainIntensity = 1f;
	[Range(0.3f, 3)]
	public float grainSize = 1f;
	[Range(0, 1)]
	public float grainLuminanceContribution = 0.8f;
	[Range(0.5f, 16)]
	public float grainAlpha = 4f;

	private BWEffect dot;
	[Header("Dot effect")]
	public bool enabledDot;
	[Range(0, 1)]
	public float dotColorR = 1f;
	[Range(0, 1)]
	public float dotColorG = 1f;
	[Range(0, 1)]
	public float dotColorB = 1f;
	[Tooltip("Any pixels below this threshold will be passed through as black.")]
	[Range(0, 1)]
	public float dotThresholdLow = 0.1f;
	[Tooltip("Any pixels above this threshold will be passed through as white.")]
	[Range(0, 1)]
	public float dotThresholdHigh = 0.9f;
	[Tooltip("The size of a single color dot area.")]
    [Range(3, 60)]
	public float dotAreaSize = 4f;
	[Tooltip("A size factor applied to the dot within this area, allowing it to grow bigger or smaller.")]
    [Range(0.3f, 4)]
	public float dotDotSize = 1.75f;
	[Tooltip("If set to true, transparency will be copied from the input, otherwise dots will become opaque while the background becomes transparent.")]
	public bool dotPreserveAlpha = true;

	private DepthOfField dof;
	[Header("Depth of Field effect")]
	public bool enabledDoF;
	[Tooltip("Distance to the point of focus.")]
	[Min(0.1f)]
	public float dofDistance = 1.95f;
	[Tooltip("Ratio of aperture (known as f-stop or f-number). The smaller the value is, the shallower the depth of field is.")]
	[Range(0.05f, 32)]
	public float dofAperture = 3.5f;
	[Tooltip("Distance between the lens and the film. The larger the value is, the shallower the depth of field is.")]
	[Range(1, 300)]
	public float dofFocalLength = 145f;
	/// <summary>
	/// Indexes the four kernel sizes in NotifyChange, from 0 for Small to 3 for VeryLarge. The
	/// default 3 gives VeryLarge.
	/// </summary>
	[Range(0, 3)]
	public int dofMaxBlurSize = 3;

	/// <summary>
	/// Debounce state: NotifyChange sets changed and zeroes count, and FixedUpdate advances count
	/// until it saves.
	/// </summary>
	private bool changed = false;
	private int count = 0;
	private bool settingInitDone = false;

	/// <summary>
	/// Resets bloom parameters but not enabledBloom. These values repeat the field initializers and
	/// must match them for a reset to equal a fresh start.
	/// </summary>
	public void ResetBloom(bool notify)
	{
		bloomFixAlpha = true;
		bloomAlpha = 1f;
		bloomIntensity = 0.5f;
		bloomThreshold = 1f;
		bloomDiffusion = 8f;
		bloomColorR = 0.57f;
		bloomColorG = 0.33f;
		bloomColorB = 0.33f;
		bloomColorIntensity = 3f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetAmbientOcclusion(bool notify)
	{
		ambientOcclusionIntensity = 0.1f;
		ambientOcclusionRadius = 0.25f;
		ambientOcclusionQuality = 3;
		ambientOcclusionColorR = 0f;
		ambientOcclusionColorG = 0f;
		ambientOcclusionColorB = 0f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetLensDistortion(bool notify)
	{
		lensDistortionIntensity = 71f;
		lensDistortionXMultiplier = 1f;
		lensDistortionYMultiplier = 1f;
		lensDistortionCenterX = 0f;
		lensDistortionCenterY = 0f;
		lensDistortionScale = 1f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetChromaticAberration(bool notify)
	{
		chromaticAberrationIntensity = 0.609f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetColorGrading(bool notify)
	{
		colorGradingTemperature = 0f;
		colorGradingTint = 0f;
		colorGradingHue = 0f;
		colorGradingSaturation = 0f;
		colorGradingBrightness = 0f;
		colorGradingContrast = 0f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	/// <summary>
	/// Sets grainFixAlpha to false, the same as its initializer. This differs from bloom, whose
	/// fixAlpha defaults to true.
	/// </summary>
	public void ResetGrain(bool notify)
	{
		grainFixAlpha = false;
		grainAlpha = 4f;
		grainColored = false;
		grainIntensity = 1f;
		grainSize = 1f;
		grainLuminanceContribution = 0.8f;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetDot(bool notify)
	{
		dotColorR = 1f;
		dotColorG = 1f;
		dotColorB = 1f;
		dotThresholdLow = 0.1f;
		dotThresholdHigh = 0.9f;
		dotAreaSize = 4f;
		dotDotSize = 1.75f;
		dotPreserveAlpha = true;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	public void ResetDoF(bool notify)
	{
		dofDistance = 1.95f;
		dofAperture = 3.5f;
		dofFocalLength = 145f;
		dofMaxBlurSize = 3;

		if (notify)
		{
			NotifyChange();
			SaveBindings();
		}
	}

	/// <summary>
	/// Passes false to every reset, so only the fields change. Nothing reaches the profile until
	/// NotifyChange runs, and the enable flags are left as they were.
	/// </summary>
	public override void SetDefaults()
	{
		ResetBloom(false);
		ResetAmbientOcclusion(false);
		ResetLensDistortion(false);
		ResetChromaticAberration(false);
		ResetColorGrading(false);
		ResetGrain(false);
		ResetDot(false);
		ResetDoF(false);
	}

	/// <summary>
	/// Pushes every parameter into the profile even for disabled effects, so an effect shows its
	/// current values as soon as its active flag turns on.
	/// </summary>
	public override void NotifyChange()
	{
		// SMAA and the effect applier also keep the stack on, so the layers stay active even with
		// no profile effect enabled.
		enabledPP = enabledSMAA || enabledBloom || enabledAmbientOcclusion || enabledLensDistortion || enabledChromaticAberration
			|| enabledColorGrading || enabledGrain || enabledDot || enabledDoF || effectApplier;
		volume.enabled = enabledPP;

		foreach (PostProcessLayer layer in layers)
		{
			layer.enabled = enabledPP;
			// SMAA is the only antialiasing mode this code chooses, and it is applied to every
			// layer alike.
			if (enabledSMAA)
			{
				layer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
			}
			else
			{
				layer.antialiasingMode = PostProcessLayer.Antialiasing.None;
			}
		}

		alphaDilate.SetRescuePixels(rescuePixels);

		if (bloom == null) bloom = profile.GetSetting<Bloom>();
		bloom.active = enabledBloom;
		bloom.fixAlpha.value = bloomFixAlpha;
		bloom.intensity.value = bloomIntensity;
		bloom.threshold.value = bloomThreshold;
		bloom.diffusion.value = bloomDiffusion;
		// Multiplying by bloomColorIntensity here is why the three color fields range only 0–1.
		bloom.color.value = new Color(bloomColorR, bloomColorG, bloomColorB, 1f) * bloomColorIntensity;
		bloom.bloomAlpha.value = bloomAlpha;

		if (ambientOcclusion == null) ambientOcclusion = profile.GetSetting<AmbientOcclusion>();
		ambientOcclusion.active = enabledAmbientOcclusion;
		ambientOcclusion.intensity.value = ambientOcclusionIntensity;
		ambientOcclusion.radius.value = ambientOcclusionRadius;
		ambientOcclusion.color.value = new Color(ambientOcclusionColorR, ambientOcclusionColorG, ambientOcclusionColorB, 1f);
		AmbientOcclusionQuality[] aoqs = new AmbientOcclusionQuality[] { AmbientOcclusionQuality.Lowest, AmbientOcclusionQuality.Low, AmbientOcclusionQuality.Medium, AmbientOcclusionQuality.High, AmbientOcclusionQuality.Ultra };
		// With ambientOcclusionQuality 0 the effect gets Lowest, and with 4 it gets Ultra.
		ambientOcclusion.quality.value = aoqs[ambientOcclusionQuality];

		if (lensDistortion == null) lensDistortion = profile.GetSetting<LensDistortion>();
		lensDistortion.active = enabledLensDistortion;
		lensDistortion.intensity.value = lensDistortionIntensity;
		lensDistortion.intensityX.value = lensDistortionXMultiplier;
		lensDistortion.intensityY.value = lensDistortionYMultiplier;
		lensDistortion.centerX.value = lensDistortionCenterX;
		lensDistortion.centerY.value = lensDistortionCenterY;
		lensDistortion.scale.value = lensDistortionScale;

		if (chromaticAberration == null) chromaticAberration = profile.GetSetting<ChromaticAberration>();
		chromaticAberration.active = enabledChromaticAberration;
		chromaticAberration.intensity.value = chromaticAberrationIntensity;

		if (colorGrading == null) colorGrading = profile.GetSetting<ColorGrading>();
		colorGrading.active = enabledColorGrading;
		colorGrading.temperature.value = colorGradingTemperature;
		colorGrading.tint.value = colorGradingTint;
		colorGrading.hueShift.value = colorGradingHue;
		colorGrading.saturation.value = colorGradingSaturation;
		colorGrading.brightness.value = colorGradingBrightness;
		colorGrading.contrast.value = colorGradingContrast;

		if (grain == null) grain = profile.GetSetting<Grain>();
		grain.active = enabledGrain;
		grain.fixAlpha.value = grainFixAlpha;
		grain.colored.value = grainColored;
		grain.intensity.value = grainIntensity;
		grain.size.value = grainSize;
		grain.lumContrib.value = grainLuminanceContribution;
		grain.grainAlpha.value = grainAlpha;

		if (dot == null) dot = profile.GetSetting<BWEffect>();
		dot.active = enabledDot;
		dot.color.value = new Color(dotColorR, dotColorG, dotColorB, 1f);
		dot.thresholdLow.value = dotThresholdLow;
		dot.thresholdHigh.value = dotThresholdHigh;
		dot.areaSize.value = dotAreaSize;
		dot.dotSize.value = dotDotSize;
		dot.preserveAlpha.value = dotPreserveAlpha;

		if (dof == null) dof = profile.GetSetting<DepthOfField>();
		dof.active = enabledDoF;
		dof.focusDistance.value = dofDistance;
		dof.aperture.value = dofAperture;
		dof.focalLength.value = dofFocalLength;
		KernelSize[] dofKernels = new KernelSize[] { KernelSize.Small, KernelSize.Medium, KernelSize.Large, KernelSize.VeryLarge };
		// With dofMaxBlurSize 1 the kernel is Medium.
		dof.kernelSize.value = dofKernels[dofMaxBlurSize];

		// Zeroing count restarts the wait on every change, so a run of slider moves leads to one
		// save after the last move.
		changed = true;
		count = 0;
	}

	/// <summary>
	/// SettingInit may run before Start. In that case the volume is left as NotifyChange set it,
	/// not forced off.
	/// </summary>
	void Start()
	{
		if (!settingInitDone)
		{
			volume.enabled = false;
		}
	}

	public void SettingInit()
	{
		// Repeat calls return here, so InitBindings runs at most once.
		if (settingInitDone) return;
		settingInitDone = true;
		InitBindings();
	}

	/// <summary>
	/// After NotifyChange, count climbs from 0 to 61 over 61 fixed steps. The next step sees 61
	/// &gt; 60 and saves, which at 50 steps per second is about 1.24 s after the last change.
	/// </summary>
	void FixedUpdate()
	{
		if (!changed) return;
		if (count > 60)
		{
			SaveBindings();
			changed = false;
		}
		else
		{
			count++;
		}
	}
}
