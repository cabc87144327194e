/*
 * Base for link settings per source type: a target counts as linked when LinkedSourceId is
 * non-empty. The setter raises PropertyChanged only on a real change. ReadFrom/WriteTo persist the
 * id under the "LinkedSourceId" key, while the formatted WriteTo writes a display name resolved
 * through the environment. Subclasses supply the source type, Clone and Update.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    [CmDataContract(SerializeDataMember = false)]
    public abstract class LinkSettings : ILinkSettings, ICmSerializable, ICmExtensibleDataObject, INotifyPropertyChanged, ICloneable, IUpdatableLinkSettings
    {
        private const string InteractiveChromatogramPlotId = "integration";
        public const string PropertyLinkedSourceId = "LinkedSourceId";

        public abstract LinkSourceType LinkSourceType { get; }
        public abstract object Clone();
        public abstract void Update(ILinkSettings other);

        protected LinkSettings()
        {
            // Attaching an empty handler means PropertyChanged is never null, so
            // NotifyPropertyChanged can raise it without a check.
            this.PropertyChanged += delegate { };
        }

        public bool IsLinkingActivated
        {
            // Null and empty both mean "not linked". The unlink path builds its command with
            // string.Empty as the new id.
            get { return !string.IsNullOrEmpty(LinkedSourceId); }
        }

        public string LinkedSourceId
        {
            get
            {
                return m_LinkedSourceId;
            }
            set
            {
                // Assigning the id the field already holds raises no event, so listeners see only
                // real changes.
                if(value == m_LinkedSourceId)
                    return;
                m_LinkedSourceId = value;
                NotifyPropertyChanged(PropertyLinkedSourceId);
            }
        }

        public virtual void WriteTo(ICmFormattedSerializationTarget target, IDataPresentationEnvironment env)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            if (env == null)
                throw new ArgumentNullException("env");

            // The name is chosen in four cases. With no id or no active container, the "no link
            // source" text is written. A source with the same id and LinkSourceType gives its
            // Name. If no source matches, the id "integration" maps to the interactive plot name,
            // and any other id is written as is.
            string linkerName = Resources.Formatted_LinkSettings_NoLinkSource;

            if(!string.IsNullOrEmpty(LinkedSourceId) && env.ActiveLinkSourceContainer != null)
            {
                ILinkSource linkSource = env.ActiveLinkSourceContainer.GetLinkSources(false).FirstOrDefault(l => l.Id == LinkedSourceId && l.LinkSourceType == LinkSourceType);
                if(linkSource == null)
                {
                    if(this.LinkedSourceId.Equals(InteractiveChromatogramPlotId))
                    {
                        linkerName = Resources.InteractiveChromatogramPlotLinkName;
                    }
                    else
                    {
                        linkerName = this.LinkedSourceId;
                    }
                }
                else
                {
                    linkerName = linkSource.Name;
                }
            }

            target.WriteProperty(Resources.Formatted_LinkSettings_LinkedWith, linkerName);
        }

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            // Reads straight into the field, bypassing the setter, so loading raises no
            // PropertyChanged.
            source.ReadString(PropertyLinkedSourceId, out m_LinkedSourceId, true);
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(PropertyLinkedSourceId, m_LinkedSourceId);
        }
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }


        #region Private Fields
        private CmExtensionDataObject m_ExtensionData;
        private string m_LinkedSourceId;
        #endregion

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #region INotifyPropertyChanged Members

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
