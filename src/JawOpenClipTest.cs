using UnityEngine;

public class JawOpenClipTest : MonoBehaviour
{
    public AnimationClip clip;
    [Range(0, 1)]
    public float time;
    Transform jawBone;
    Quaternion rot;

    // Start is called before the first frame update
    void Start()
    {
        Animator animator = GetComponent<Animator>();
        jawBone = animator.GetBoneTransform(HumanBodyBones.Jaw);
    }

    // Update is called once per frame
    void Update()
    {
        // The jaw rotation is captured here and reapplied in LateUpdate, after the Animator, so
        // the sampled pose holds.
        clip.SampleAnimation(gameObject, time * clip.length);
        rot = jawBone.localRotation;
    }

    private void LateUpdate()
    {
        jawBone.localRotation = rot;
    }
}
