// Stand-in for the services library's switcher source notifier contract (outside code).
using System;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Interfaces.Services
{
    public interface ISourceNotifier
    {
        event EventHandler<SourceChangedEventArgs> SourceChanged;
        ISourceBase GetSourceOnSwitcher(int inputIndex);
        IEnumerable<int> GetSwitcherIndeciesBySource(ISourceBase source);
    }
}
