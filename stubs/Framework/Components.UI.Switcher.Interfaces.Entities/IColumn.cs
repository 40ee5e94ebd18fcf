// Stand-in for the switcher library's column contract (outside code).
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Switcher.Interfaces.Entities
{
    public interface IColumn : ISource
    {
        string Id { get; }
        int ColumnIndex { get; }
    }
}
