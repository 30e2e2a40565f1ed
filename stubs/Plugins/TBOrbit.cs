// Stand-in for the FingerGestures toolbox's orbit camera (TBOrbit): holds the ideal distance, yaw
// and pitch that the design scene sets; nothing is rendered.
using UnityEngine;

public class TBOrbit : MonoBehaviour
{
    public float idealDistance;
    public float idealYaw;
    public float idealPitch;
}
