// Stand-in for the engine's macro runner of one component (outside code): a macro run reaches the handlers
// registered on MacroRunRequested in this process.
using System;

namespace Framework.UI.Video.Macros
{
    public class MacrosComponentManager
    {
        public MacrosComponentManager(string name)
        {
            Name = name;
        }

        /// <summary>Raised with the component manager and the macro's id when a macro is run.</summary>
        public static event EventHandler<Guid> MacroRunRequested;

        public string Name { get; }

        /// <summary>While false, none of this component's triggers runs a macro.</summary>
        public bool GloballyEnabled { get; set; } = true;

        /// <summary>Runs the macro; false when the component is disabled, the id is empty or no macro runner listens.</summary>
        public bool RunMacro(Guid id)
        {
            var handler = MacroRunRequested;
            if (!GloballyEnabled || id == Guid.Empty || handler == null)
                return false;
            handler(this, id);
            return true;
        }
    }
}
