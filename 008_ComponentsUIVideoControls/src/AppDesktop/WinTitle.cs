namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// One window title pattern: the text, and whether it had a leading or trailing '*' (match the
    /// end of, or the start of, the title; both: anywhere in it).
    /// </summary>
    public class WinTitle
    {
        public WinTitle(string part, bool startAst, bool endAst)
        {
            Part = part;
            StartAst = startAst;
            EndAst = endAst;
        }

        public string Part { get; set; }

        public bool StartAst { get; }

        public bool EndAst { get; }
    }
}
