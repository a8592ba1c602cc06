/*
 * Holds only two public flags that other components can read or set.
 */
using UnityEngine;

public class OpenSeeVRMDriver : MonoBehaviour
{
	public bool useCanned;
	public bool initializeLipSync;
}
