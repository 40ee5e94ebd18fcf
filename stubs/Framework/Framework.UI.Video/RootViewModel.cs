// Stand-in for the engine's root settings view model (outside code): edits made inside a change block are
// accepted by ChangedAndSync, which tells the listeners; the values are plain state of this process.
using System;

namespace Framework.UI.Video
{
    public class RootViewModel
    {
        /// <summary>Raised after a change block's edits were accepted.</summary>
        public event EventHandler DataChanged;

        /// <summary>The root that syncs this settings object: itself (every stand-in settings object is a root).</summary>
        public RootViewModel Owner => this;

        /// <summary>Accepts the edits made in the block (nothing else edits these settings here) and tells the listeners.</summary>
        public bool ChangedAndSync(ChangeBlock block)
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Groups edits of one settings object until ChangedAndSync accepts them.</summary>
        public class ChangeBlock : IDisposable
        {
            public ChangeBlock(RootViewModel model)
            {
                Model = model;
            }

            public RootViewModel Model { get; }

            public void Dispose()
            {
            }
        }
    }
}
