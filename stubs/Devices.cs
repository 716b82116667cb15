// Stand-ins for the scanner's devices: the Vivid camera's image processing and the MARS motion
// control's release. No device is reached.

internal struct CVvdImage
{
}

internal unsafe partial class Module1
{
    // Set when the MARS control has been opened; nothing here sets it.
    internal static bool MarsControlOpen;

    // VividControl's image processing: a null image fails; any other generates the base frame.
    internal static bool ProcessImageWithMode(VividControl* control, CVvdImage* ImageData, bool bLog, bool bDark, int _Mode)
    {
        if (ImageData == null)
        {
            return false;
        }
        *((byte*)control + 8) = 1;
        return true;
    }

    // Releases a MARS control: closes and frees the serial port handle that it holds at 0.
    internal static void ReleaseMarsControl(MARSControl* control)
    {
        GetSerialPort((gcroot*)control)?.Close();
        FreeSerialPort((gcroot*)control);
    }
}
