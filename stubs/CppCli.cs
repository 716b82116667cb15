// Stand-in for the C++/CLI runtime: its module-load exceptions, and gcroot, the handle by which
// native memory keeps a managed object (a GCHandle, as an int, in its 4 bytes).
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
    internal class ModuleLoadException : System.Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal System.Exception NestedException { get; }
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct gcroot
{
}
