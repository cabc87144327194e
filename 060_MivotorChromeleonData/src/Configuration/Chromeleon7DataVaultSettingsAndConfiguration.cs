/*
 * Extends the Chromeleon 7 vault settings with a file root path that is serialized as protobuf
 * field 1. The setter refuses null and raises a change notification. Clone copies the base
 * settings and the path through the protected copy constructor.
 */
using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Protocol Buffers contract; the file root path is written as field number 1.
    /// </summary>
    [ProtoContract]
    public class Chromeleon7DataVaultSettingsAndConfiguration : Chromeleon7DataVaultSettings
    {
        [ProtoMember(1)]
        private string m_FileRootPath;

        public Chromeleon7DataVaultSettingsAndConfiguration()
        {
            m_FileRootPath = string.Empty;
        }

        protected Chromeleon7DataVaultSettingsAndConfiguration(Chromeleon7DataVaultSettingsAndConfiguration settings)
            : base(settings)
        {
            // Reads the field directly, so no change notification fires while copying.
            m_FileRootPath = settings.m_FileRootPath;
        }

        public string FileRootPath
        {
            get { return m_FileRootPath; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_FileRootPath = value;
                OnPropertyChanged("FileRootPath");
            }
        }

        public override object Clone()
        {
            return new Chromeleon7DataVaultSettingsAndConfiguration(this);
        }
    }
}
