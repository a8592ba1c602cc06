using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A settings component whose public bool, int and float fields are kept in VSFConfig, each under
/// the type's name and the field's.
/// </summary>
public abstract class VSeeFaceParameterSet : MonoBehaviour
{
	public abstract void SetDefaults();
	public abstract void NotifyChange();

	FieldInfo[] Bindings()
	{
		return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
			.Where(f => f.FieldType == typeof(bool) || f.FieldType == typeof(int) || f.FieldType == typeof(float)).ToArray();
	}

	/// <summary>
	/// Loads the saved fields, then pushes them with NotifyChange.
	/// </summary>
	public void InitBindings()
	{
		foreach (FieldInfo field in Bindings())
		{
			string value = VSFConfig.GetConfig(GetType().Name + "." + field.Name, null);
			if (value != null) field.SetValue(this, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
		}
		NotifyChange();
	}

	public void SaveBindings()
	{
		foreach (FieldInfo field in Bindings())
		{
			VSFConfig.SetConfig(GetType().Name + "." + field.Name, Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture));
		}
	}
}
