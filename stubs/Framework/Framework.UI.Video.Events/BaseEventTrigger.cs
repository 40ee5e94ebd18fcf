// Stand-in for the engine's event trigger base (outside code): a named trigger that runs the macro of its ID
// through its component's macro manager.
using System;
using Framework.UI.Video.Macros;

namespace Framework.UI.Video.Events
{
    public abstract class BaseEventTrigger
    {
        private readonly MacrosComponentManager m_manager;

        protected BaseEventTrigger(MacrosComponentManager manager)
        {
            m_manager = manager;
        }

        public string Name { get; set; }

        /// <summary>The macro run by the trigger; Guid.Empty for none.</summary>
        public Guid ID { get; set; }

        public bool IsGloballyEnabled { get; set; }

        /// <summary>Runs the macro; false when the trigger is disabled or the macro was not run.</summary>
        public bool Execute()
        {
            return IsGloballyEnabled && m_manager.RunMacro(ID);
        }
    }
}
