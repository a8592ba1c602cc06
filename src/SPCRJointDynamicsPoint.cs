/*
 * Holds per-joint data for a chained simulation: the next point, a fixed flag, hidden depth and
 * index values, a mass defaulting to 1 and a bone axis defaulting to -X.
 */
using Obi;
using UnityEngine;

[DisallowMultipleComponent]
public class SPCRJointDynamicsPoint : MonoBehaviour
{
	/*
	 * 管理システム
	 */

	[Header("=== 物理自動設定項目 ===")]
	public SPCRJointDynamicsPoint _RefChildPoint;       // 次の制御ポイント
	public bool _IsFixed = false;


	[HideInInspector] public float _Depth;          // 深さ
	[HideInInspector] public int _Index;            // 配列内Index



	/*
	 * 物理設定項目
	 */

	[Header("=== 物理設定項目 ===")]
	public float _Mass = 1.0f;

	[HideInInspector] public Vector3 _BoneAxis =
		 new Vector3(-1.0f, 0.0f, 0.0f);
	// 骨軸
}
