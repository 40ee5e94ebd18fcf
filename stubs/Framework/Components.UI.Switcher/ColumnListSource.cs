// Stand-in for the switcher library's binding source of the column list (outside code).
namespace Components.UI.Switcher
{
    public class ColumnListSource
    {
        public ColumnList ColumnList => ColumnList.GetColumnList();
    }
}
