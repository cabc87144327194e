namespace Mivotor.Chromeleon.Data
{
    using System;
    public abstract class IRCAction : System.ComponentModel.INotifyPropertyChanged, Mivotor.Common.Serialization.ICmSerializable, ICloneable, Mivotor.Chromeleon.Common.IHashable, Mivotor.Common.Serialization.ICmFormattedSerializable {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string n) {}
        public abstract Mivotor.Chromeleon.Common.DataTypes.StringValue Name { get; }
        public abstract IRCActionType ActionType { get; }
        public abstract System.Collections.Specialized.OrderedDictionary DisplayProperties { get; }
        public abstract object Clone();
        public virtual void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer) {}
        public virtual void WriteTo(Mivotor.Common.Serialization.ICmFormattedSerializationTarget target) {}
        public virtual void ReadFrom(Mivotor.Common.Serialization.ICmSerializationSource source) {}
        public virtual void WriteTo(Mivotor.Common.Serialization.ICmSerializationTarget target) {}
        public virtual void Update(IRCAction other) {}
        public virtual string ToDetailedString() { return null; }
    }
    public enum IRCActionType { Pause, InsertInjection, ExtractAmperometry, SmoothChannel, Derivative, ReInject }
    public interface IActionChannelHelper {}
    public interface IActionSpectralFieldHelper {}
    public enum ArithmeticOperation { AddBtoA, SubtractBfromA, MultiplyAbyB, DivideAbyB, DivideBbyA }
    public interface IAdditionalDataProvider { ProcessingMethodAdditionalData AdditionalData { get; } }
    public enum LayoutTemplateCreationOptions { None = 0, CreateMSTrackingPane = 1, CreateMSSettingsPane = 2 }
    public class MsSettings {}
    [Flags] public enum ProcessingMethodAdditionalDataCreationFlags { None = 0, ApplyInitialAlgorithmVersions = 1, Apply72AlgorithmVersions = 2 }
    public enum RetentionTimeStandardStatus { NotApplicable, Invalid, Valid }
    [Flags] public enum SmartDetectionSerializationFlags { None = 0, OldSettings = 1, All = 3 }
}
namespace Mivotor.Chromeleon.Common.DataTypes { public interface ITypeNumericRange : IType {} }
namespace Mivotor.Common.ReportFormula { public class ReportFormula {} }
