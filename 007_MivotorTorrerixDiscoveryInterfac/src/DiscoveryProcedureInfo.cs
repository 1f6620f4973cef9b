using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// This data object serves the serialization and deserialization of eWorkflow
    /// discovery info. Additonally, each eWorkflow discovery information 
    /// possesses a respective list of instrument uris. A eWorkflow and each 
    /// instrument it is running in on a single instrument control agent (here the ICA)
    /// is identified by the eWorkflow uri. In case a eWorkflow runs in volume injection mode
    /// an instrument might has multiple eWorkflow on a single ICA. Each eWorkflow id 
    /// identifies a eWorkflow and one instrument it is running in. It is likely that there are
    /// more than one eWorkflow running in different instruments.
    /// </summary>
    [CmDataContractAttribute]
    public class DiscoveryProcedureInfo : ICmExtensibleDataObject
    {
        /// <summary>
        /// Gets or sets the eWorkflow uri.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "eWorkflowUri")]
        public Uri ProcedureUri { get; set; }

        /// <summary>
        /// Gets  the instrument uris.
        /// </summary>
        public IList<Uri> InstrumentUris => m_InstrumentUris;

        /// <summary>
        /// Defaults to "None" so an eWorkflow serialized without a state still reads back with a
        /// non-null value.
        /// </summary>
        private string m_State = "None";

        /// <summary>
        /// Gets or sets the eWorkflow state.
        /// The default value is none.
        /// </summary>
        /// <value>
        /// The eWorkflow state.
        /// </value>
        [CmDataMemberAttribute(MemberName = "eWorkflowState", IsRequired = false)]
        public string State
        {
            get { return m_State; }
            set
            {
                if (m_State != value)
                {
                    m_State = value;
                }
            }
        }

        private string m_Type = "None";

        /// <summary>
        /// Gets or sets the eWorkflow type.
        /// The default value is none.
        /// </summary>
        /// <value>
        /// The eWorkflow type.
        /// </value>
        [CmDataMemberAttribute(MemberName = "eWorkflowType", IsRequired = false)]
        public string Type
        {
            get { return m_Type; }
            set
            {
                if (m_Type != value)
                {
                    m_Type = value;
                }
            }
        }

        /// <summary>
        /// Starts as an empty list, but the setter accepts null, so Tags can be null after
        /// assignment.
        /// </summary>
        private IList<string> m_Tags = new List<string>();

        /// <summary>
        /// Gets or sets the eWorkflow tags.
        /// </summary>
        /// <value>
        /// The eWorkflow tags.
        /// </value>
        [CmDataMemberAttribute(MemberName = "eWorkflowTags", SerializationType = typeof(List<string>), IsRequired = false)]
        public IList<string> Tags
        {
            get { return m_Tags; }
            set
            {
                if (m_Tags != value)
                {
                    m_Tags = value;
                }
            }
        }

        /// <summary>
        /// The serializer writes and reads the private field directly. The public InstrumentUris
        /// only exposes this list, so callers add to it rather than replace it.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "InstrumentUris")]
        private readonly List<Uri> m_InstrumentUris = new List<Uri>();

        /// <summary>
        /// Gets or sets the extension data object.
        /// </summary>
        /// <value>
        /// The extension data object.
        /// </value>
        protected virtual CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Explicit implementation hands unknown members to the virtual property, so derived
        /// classes can override how they are stored.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }
    }
}
