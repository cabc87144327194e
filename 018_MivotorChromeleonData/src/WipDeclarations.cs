// WORK IN PROGRESS (lead): declarations of 018's missing classes so that the method bodies can be compiled; each is
// being written for real in its own file, and this file goes when they are.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Data
{
    public class SieveSettings : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public abstract class SpectralField : DataItem { }

    public abstract class ElectronicSignature : IElectronicSignature
    {
        public abstract SignatureStatus Status { get; }
        public abstract ITransactionLogEntry SubmitLogEntry { get; }
        public abstract ITransactionLogEntry ReviewLogEntry { get; }
        public abstract ITransactionLogEntry ApproveLogEntry { get; }
        public abstract void Submit(SignatureUserToken userToken, string comment);
        public abstract void Submit(SignatureUserToken userToken, string comment, ElectronicSignatureProgressCallback progressCallback);
        public abstract void Review(SignatureUserToken userToken, string comment);
        public abstract void Approve(SignatureUserToken userToken, string comment);
        public abstract void Remove(SignatureUserToken userToken, string comment, bool implicitUpdate = false);
        public abstract ICollection<Exception> Verify();
        public abstract ICollection<Exception> Verify(ElectronicSignatureProgressCallback progressCallback);
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
