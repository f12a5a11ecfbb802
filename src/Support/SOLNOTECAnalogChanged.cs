namespace SOLNOTEC.Support
{
    /// <summary>
    /// Raised by SOLNOTECAnalog with the final analog value.
    /// </summary>
    public delegate void SOLNOTECAnalogChanged(ushort value);
}
