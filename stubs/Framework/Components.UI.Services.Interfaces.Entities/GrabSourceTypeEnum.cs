// Stand-in for the services library's kinds of grab source (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public enum GrabSourceTypeEnum
    {
        BusProgram,
        BusProgramClean,
        BusPreview,
        BusOutput,
        Column
    }
}
