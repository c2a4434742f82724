using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class inherits the capabilities to configure the background plane.
    /// </summary>
	public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
