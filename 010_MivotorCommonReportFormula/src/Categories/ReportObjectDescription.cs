/*
 * Describes one report object: its name, a help topic, the variable descriptions it offers and a
 * case-insensitive index of known variable identifiers. Adding a description both appends it to
 * the list and registers its Id in the index, and identifiers can also be registered without any
 * description. Lookups upper-case the query with the invariant culture and return the spelling
 * that was stored for that key.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Common.ReportFormula.Categories
{
    public class ReportObjectDescription : IReportObjectDescription
    {
        public string ObjectName { get; protected set; }
        public int HelpTopic { get; protected set; }
        public IEnumerable<IReportVariableDescription> Variables => m_Variables;
        /// <summary>
        /// Maps the upper-cased identifier to the spelling last registered for it; registering
        /// "Speed" and then "SPEED" leaves one entry whose value is "SPEED".
        /// </summary>
        private Dictionary<string, string> m_NormalizedToId;
        private List<IReportVariableDescription> m_Variables;

        public ReportObjectDescription() : this(string.Empty, ReportVariableHelpManager.InvalidHelpTopicId)
        {
        }

        public ReportObjectDescription(string objectName, int helpTopic)
        {
            ObjectName = objectName;
            // A null name is stored as an empty string, so ObjectName is never null.
            if (ObjectName == null)
            {
                ObjectName = string.Empty;
            }
            HelpTopic = helpTopic;
            m_Variables = new List<IReportVariableDescription>();
            m_NormalizedToId = new Dictionary<string, string>();
        }

        public ReportObjectDescription(string objectName) : this(objectName, ReportVariableHelpManager.InvalidHelpTopicId)
        {
        }

        public void AddVariableDescription(IReportVariableDescription variable)
        {
            if (variable == null)
            {
                throw new ArgumentNullException(nameof(variable));
            }
            // The Id goes into the index before the list; adding the same description twice lists
            // it twice but indexes it once.
            AddKnownVariableIdentifier(variable.Id);
            m_Variables.Add(variable);
        }

        public void AddVariableDescriptions(IEnumerable<IReportVariableDescription> variables)
        {
            foreach (IReportVariableDescription variable in variables)
            {
                AddVariableDescription(variable);
            }
        }

        public void AddKnownVariableIdentifier(string id)
        {
            m_NormalizedToId[Normalize(id)] = id;
        }

        public IEnumerable<string> GetKnownVariableIdentifiers()
        {
            return m_NormalizedToId.Values;
        }

        /// <summary>
        /// Falls back to the query itself when no identifier matches, so the caller always gets a
        /// string back.
        /// </summary>
        public string GetIdCaseInsensitively(string s)
        {
            string id;
            if (!m_NormalizedToId.TryGetValue(Normalize(s), out id))
            {
                id = s;
            }
            return id;
        }

        /// <summary>
        /// Unlike GetIdCaseInsensitively, an unknown identifier yields null here.
        /// </summary>
        public string TryGetIdCaseInsensitively(string s)
        {
            string id;
            if (!m_NormalizedToId.TryGetValue(Normalize(s), out id))
            {
                id = null;
            }
            return id;
        }

        private static string Normalize(string id)
        {
            // A null id throws NullReferenceException here, so every add and lookup needs a
            // non-null identifier.
            return id.ToUpperInvariant();
        }
    }
}
