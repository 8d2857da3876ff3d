// Stand-in for Grasshopper.Kernel's enumerations used by the plug-in and the host.
namespace Grasshopper.Kernel
{
    public enum GH_Exposure
    {
        hidden = -1,
        primary = 2,
        secondary = 4,
        tertiary = 8
    }

    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    public enum GH_DataMapping
    {
        None,
        Flatten
    }

    public enum GH_RuntimeMessageLevel
    {
        Remark,
        Warning,
        Error
    }

    public enum GH_LoadingInstruction
    {
        Proceed,
        Abort
    }
}
