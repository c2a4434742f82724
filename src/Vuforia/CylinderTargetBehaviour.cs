namespace Vuforia
{
    /// <summary>
    /// This class inherits the capabilities to react on tracking hits
    /// from an existing Cylinder target object, which can be placed in Unity using the 'Target Manager'
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
