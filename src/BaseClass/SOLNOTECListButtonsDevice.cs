using SOLNOTEC.BaseClass.EntityModel;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// The model of a device that is shown as a list of buttons.
    /// </summary>
    public class SOLNOTECListButtonsDevice : SOLNOTECDevice
    {
    }
}
