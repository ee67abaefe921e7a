using System;

namespace TELVENIA.Device
{
    /// <summary>
    /// A radio tree that breaks one of the rules TreeChecker checks.
    /// </summary>
    public class StructureException : Exception
    {
        public StructureException(string message)
            : base(message)
        {
        }
    }
}
