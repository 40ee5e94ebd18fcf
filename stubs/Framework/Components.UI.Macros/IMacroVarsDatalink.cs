// Stand-in for the macros library's link of macro variables to DataLink (outside code).

namespace Components.UI.Macros
{
    public interface IMacroVarsDatalink
    {
    }
}
