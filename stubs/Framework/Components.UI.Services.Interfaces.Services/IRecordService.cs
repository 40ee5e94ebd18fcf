// Stand-in for the services library's record service (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface IRecordService
    {
        IInputConfigPanel InputConfigPanel { get; set; }
    }
}
