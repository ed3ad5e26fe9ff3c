// Stand-in for the EasyEditor inspector plugin: its attributes, which only the editor reads.
using System;

namespace EasyEditor
{
    [AttributeUsage(AttributeTargets.Method)]
    public class InspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MessageAttribute : Attribute
    {
        public string text;
        public MessageType messageType;
    }

    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }
}
