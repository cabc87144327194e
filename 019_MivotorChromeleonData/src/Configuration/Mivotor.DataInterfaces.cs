/*
 * Defines settings and connection-parameter objects for a data vault, both raising PropertyChanged
 * when a property is set. DataVaultSettings holds no state, so cloning it just creates a new empty
 * instance. DataVaultConnectionParameters stores only a user level. Subclasses supply the adapter
 * name and Clone, and can use the protected copy constructor to carry the user level over.
 */
namespace Mivotor.Chromeleon.Data.Configuration {
    public class DataVaultSettings : System.ICloneable, System.ComponentModel.INotifyPropertyChanged {
        public DataVaultSettings() {
        }
        public virtual object Clone() {
            return new DataVaultSettings();
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            // A null name is rejected outright rather than passed on to listeners.
            if (propertyName == null) {
                throw new System.ArgumentNullException("propertyName");
            }
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    [Mivotor.Common.Serialization.CmDataContract]
    public abstract class DataVaultConnectionParameters : System.ICloneable, System.ComponentModel.INotifyPropertyChanged, Mivotor.Common.Serialization.ICmExtensibleDataObject {
        private Mivotor.Chromeleon.Common.DataSourceUserLevel m_UserLevel;
        protected DataVaultConnectionParameters() {
            // Assigning through the property raises PropertyChanged during construction, but no
            // handler can be attached yet.
            UserLevel = default(Mivotor.Chromeleon.Common.DataSourceUserLevel);
        }
        public Mivotor.Chromeleon.Common.DataSourceUserLevel UserLevel {
            get {
                return m_UserLevel;
            }
            set {
                m_UserLevel = value;
                OnPropertyChanged("UserLevel");
            }
        }
        public abstract string ConnectionAdapter { get; }
        public abstract object Clone();
        protected DataVaultConnectionParameters(DataVaultConnectionParameters parameters) {
            // The source's UserLevel is read directly, so a null argument throws
            // NullReferenceException.
            UserLevel = parameters.UserLevel;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if (propertyName == null) {
                throw new System.ArgumentNullException("propertyName");
            }
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        Mivotor.Common.Serialization.CmExtensionDataObject Mivotor.Common.Serialization.ICmExtensibleDataObject.ExtensionData { get; set; }
    }
}
