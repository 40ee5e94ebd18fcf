// Stand-in for the services library's record service (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface IRecordService
    {
        IInputConfigPanel InputConfigPanel { get; set; }
    
        Framework.UI.Video.Record.Configuration.Recorder[] NetworkOutputRecorders { get; set; }
        Framework.UI.Video.Record.Configuration.Recorder[] NetworkInputRecorders { get; set; }
        Framework.UI.Video.Record.Configuration OutputRecordViewModel { get; set; }
        Components.UI.Services.Interfaces.Entities.IOutputConfigPanel OutputConfigPanel { get; set; }
        IRecordRow[] GetOutputRecorders();
}
}
