// Stand-in for the client's help system (and the icon and data namespaces the parts import): controls are associated with help topics; showing a topic
// records it and writes it to the trace, since no help viewer is here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Mivotor.Torrerix.Help
{
    public enum HelpTopicId
    {
        None = 0,
        DialogBox = 1,
        ColumnManager = 960,
        ReportVariablesBrowser = 961,
        InjectionQueryResults = 962,
    }

    public class HelpManager
    {
        /// <summary>The topic last asked for; None when none was.</summary>
        public static HelpTopicId LastDisplayedTopic { get; private set; }

        public void DisplayTopicId(IWin32Window owner, HelpTopicId topicId)
        {
            LastDisplayedTopic = topicId;
            Trace.WriteLine("Help topic " + (int)topicId + " (" + topicId + ")");
        }
    }

    /// <summary>Keeps the help topic of each control.</summary>
    public class SimpleHelpManagerProvider : Component
    {
        private readonly Dictionary<object, HelpTopicId> m_Topics = new Dictionary<object, HelpTopicId>();

        public SimpleHelpManagerProvider() { }
        public SimpleHelpManagerProvider(IContainer container) { container?.Add(this); }

        public HelpManager Manager { get; } = new HelpManager();

        public void SetAssociatedHelpTopic(object control, HelpTopicId topicId)
        {
            if (control != null) m_Topics[control] = topicId;
        }

        public HelpTopicId GetAssociatedHelpTopic(object control)
        {
            HelpTopicId topicId;
            return control != null && m_Topics.TryGetValue(control, out topicId) ? topicId : HelpTopicId.None;
        }
    }
}

namespace Mivotor.Torrerix.UserInterface.IconManagement
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}
