/*
 * Maps the ResponseFile XML document for XmlSerializer: a ResponseFile root holding a Components
 * list of Component elements and a ConfigurationTasks list of Task elements. Each element carries
 * its data only as attributes: Name plus either RequestState or Value.
 */
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.UpdaterInstaller.ResponseFile
{
    [XmlRoot(ElementName = "ResponseFile")]
    public class ResponseFile
    {
        [XmlArray("Components")]
        [XmlArrayItem("Component")]
        public Component[] Components;

        [XmlArray("ConfigurationTasks")]
        [XmlArrayItem("Task")]
        public Task[] ConfigurationTasks;
    }

    // ReSharper disable once InconsistentNaming
    public class Component
    {
        [XmlAttribute(AttributeName = "Name")]
        public string Name;

        [XmlAttribute(AttributeName = "RequestState")]
        public string RequestState;
    }

    // ReSharper disable once InconsistentNaming
    public class Task
    {
        [XmlAttribute(AttributeName = "Name")]
        public string Name;

        [XmlAttribute(AttributeName = "Value")]
        public string Value;
    }
}
