using System;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// The command code (frame byte 1) of a frame class. Each code belongs to one class only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CommandCodeAttribute : Attribute
    {
        public CommandCodeAttribute(byte code)
        {
            Code = code;
        }

        public byte Code { get; private set; }
    }
}
