/*
 * Declares an internal Windows Forms form class with an empty body.
 */
namespace ScannerTool_v4
{
    internal class WindowMain : System.Windows.Forms.Form
    {
    }
}
