/*
 * Parameters of one effect in a post-processing profile, each an override holding a value: a
 * color, a low and high threshold, area and dot sizes, and a keep-alpha switch.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The dot effect's settings; its drawing is the renderer's.
/// </summary>
public class BWEffect : PostProcessEffectSettings
{
	public ParameterOverride<Color> color = new ParameterOverride<Color>();
	public ParameterOverride<float> thresholdLow = new ParameterOverride<float>();
	public ParameterOverride<float> thresholdHigh = new ParameterOverride<float>();
	public ParameterOverride<float> areaSize = new ParameterOverride<float>();
	public ParameterOverride<float> dotSize = new ParameterOverride<float>();
	public ParameterOverride<bool> preserveAlpha = new ParameterOverride<bool>();
}
