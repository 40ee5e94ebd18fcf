// Stand-in for the config library's list of recently used paths (outside code): plain state of this process.
using System;
using System.Collections.Generic;

namespace Components.UI.Config
{
    public class RecentPaths
    {
        public enum PathType
        {
            Images,
            Media
        }

        private RecentPath m_Selected;

        public RecentPaths(string name, bool withBrowse, PathType type, int maxCount)
        {
            Name = name;
            Type = type;
            MaxCount = maxCount;
            if (withBrowse)
                LastPaths.Add(new RecentPath(null) { IsBrowse = true });
        }

        public string Name { get; }
        public PathType Type { get; }
        public int MaxCount { get; }
        public List<RecentPath> LastPaths { get; } = new List<RecentPath>();

        public event EventHandler LastPathsChanged;
        public event EventHandler SelectedPathChanged;

        public RecentPath SelectedPath
        {
            get { return m_Selected; }
            set
            {
                m_Selected = value;
                SelectedPathChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class RecentPath
    {
        public RecentPath(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
        public bool IsBrowse { get; set; }
        public bool IsSeparator { get; set; }
    }
}
