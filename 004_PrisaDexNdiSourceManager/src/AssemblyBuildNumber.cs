namespace PrisaDex.NdiSourceManager
{
    using System;

    /// <summary>
    /// The build number a build may stamp on the assembly; MainWindow reads it back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyBuildNumber : Attribute
    {
        public AssemblyBuildNumber(int value)
        {
            this.Value = value;
        }

        public int Value { get; private set; }
    }
}
