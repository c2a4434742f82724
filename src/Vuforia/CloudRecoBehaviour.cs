using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class inherits the capabilities to configure cloud recognition.
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
