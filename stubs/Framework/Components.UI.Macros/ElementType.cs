// Stand-in for the macro library's kind of macro configuration element (outside code).
namespace Components.UI.Macros
{
    public enum ElementType
    {
        Macro,
        Group
    }
}
