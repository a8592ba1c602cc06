/// <summary>
/// A component that loads its saved settings once the scene has started.
/// </summary>
public interface ISettingInit
{
	void SettingInit();
}
