/*
 * Each frame this flags which image edges the tracked face landmarks come near, shows the matching
 * guardian objects and counts hits into the command buffer's guardian vector. It then keeps the
 * tracker process in line with a requested on/off state. SetTarget records the wanted state, and
 * Update waits through a five-frame grace period of mismatch before starting or stopping the
 * tracker.
 */
using UnityEngine;

public class AliveWatch : MonoBehaviour
{
    public bool mustAlive = true;
    private bool actualState = true;
    private bool targetState = true;
    public OpenSee.OpenSee openSee;
    public OpenSee.OpenSeeLauncher openSeeLauncher;
    public SwitchTrackerOptions switchTrackerOptions;
    /// <summary>
    /// Frames left before a pending state change is acted on; reset to 5 whenever actual and target
    /// states agree.
    /// </summary>
    private int grace = 5;
    public AlphaDilateCommandBuffer alphaDilateCommandBuffer;
    public GameObject[] guardians;
    public GameObject error;

    public void SetTarget(bool target)
    {
        targetState = target;
    }

    void Update()
    {
        // Edge detection runs only with exactly four guardians, indexed for low y, high y, high x
        // and low x.
        if (alphaDilateCommandBuffer != null && openSee != null && guardians != null && guardians.Length == 4)
        {
            var data = openSee.trackingData;
            // The vector is cleared before the null check, so missing data leaves it zero and the
            // guardians as they were; the early return also skips the tracker-state handling for
            // that frame.
            alphaDilateCommandBuffer.guardian = new Vector4(0, 0, 0, 0);
            if (data == null)
            {
                return;
            }
            foreach (GameObject guardianObject in guardians)
            {
                guardianObject.SetActive(false);
            }
            foreach (var face in data)
            {
                if (DetectWine.wineDetected)
                {
                    break;
                }
                if (face != null)
                {
                    var resolution = face.cameraResolution;
                    // Margins are 15% of each camera dimension: at 640x480 a point is near the
                    // low-x edge when x < 96 and near the low-y edge when y < 72.
                    float xLimit = resolution.x * 0.15f;
                    float yLimit = resolution.y * 0.15f;
                    // Only the first 66 points are checked; a corner point can add to two
                    // components in the same pass.
                    for (int i = 0; i < 66; i++)
                    {
                        var point = face.points[i];
                        if (point.y < yLimit)
                        {
                            alphaDilateCommandBuffer.guardian.x += 1;
                            guardians[0].SetActive(true);
                        }
                        if (point.y > resolution.y - yLimit)
                        {
                            alphaDilateCommandBuffer.guardian.y += 1;
                            guardians[1].SetActive(true);
                        }
                        if (point.x > resolution.x - xLimit)
                        {
                            alphaDilateCommandBuffer.guardian.z += 1;
                            guardians[2].SetActive(true);
                        }
                        if (point.x < xLimit)
                        {
                            alphaDilateCommandBuffer.guardian.w += 1;
                            guardians[3].SetActive(true);
                        }
                    }
                }
            }
        }
        if (openSeeLauncher == null || error == null)
        {
            return;
        }
        if (mustAlive && !openSeeLauncher.trackerAlive)
        {
            error.SetActive(true);
        }
        // The two conditions are complements, so exactly one of them sets the error's visibility
        // each frame.
        if (!mustAlive || openSeeLauncher.trackerAlive)
        {
            error.SetActive(false);
        }
        if (actualState == targetState)
        {
            grace = 5;
            return;
        }
        if (grace > 0)
        {
            grace--;
            return;
        }
        // Settings are applied before StartTracker is called; a false return from it shows the
        // error.
        if (targetState)
        {
            switchTrackerOptions.ApplySettings();
            if (!openSeeLauncher.StartTracker())
            {
                error.SetActive(true);
            }
        }
        else
        {
            openSeeLauncher.StopTracker();
        }
        // mustAlive follows the target, so a deliberately stopped tracker no longer shows the
        // error.
        mustAlive = targetState;
        actualState = targetState;
    }
}
