/*
 * Exposes a grab radius and force, both read-only to other code, for pulling or pushing joint
 * points. It counts as enabled only while both the component and its own serialized flag are on,
 * and draws its radius as a green wire sphere.
 */
using UnityEngine;

/// <summary>
/// 補正する際にSPRCJointDynamicsPoint をプッシュ/プルする
/// </summary>
public class SPCRJointDynamicsPointGrabber : MonoBehaviour
{
    public Transform RefTransform { get; private set; }
    public bool IsEnabled { get { return this.enabled && this._IsEnabled; } }
    public float Radius { get { return this._Radius; } }        // 捕まえられる半径
    public float Force { get { return this._Force; } }

    [SerializeField]
    private bool _IsEnabled = true;
    [SerializeField, Range(0f, 5.0f)]
    private float _Radius = 0.05f;
    [SerializeField, Range(0f, 1f)]
    private float _Force = 0.5f;

    void Awake()
    {
        // RefTransform is assigned only here, so it stays null until Awake has run.
        this.RefTransform = this.transform;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position, this._Radius);
    }
}
