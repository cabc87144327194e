/*
 * Converts an ElectronicSignature into ElectronicSignatureTransferData by copying its status and
 * packed signature, then filling a transaction id and user name for each known signature state.
 * Each state takes its values from the pending user if that state is pending, otherwise from the
 * state's log entry, otherwise empty values. User details for all states are gathered into one
 * object and stored in the result as an XML string.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
  internal class ElectronicSignatureTransferMapper
  {
    #region Constants
    public const string AdditionalUserDataXmlTag = "AdditionalUserData";    
    #endregion

    #region Constructor
    public ElectronicSignatureTransferMapper()
    {
    }
    #endregion

    #region Methods
    public ElectronicSignatureTransferData ObjectToTransfer(ElectronicSignature signature)
    {      
      // Passing Guid.Empty means a pending state gets an empty transaction id.
      return ObjectToTransfer(signature, Guid.Empty);      
    }

    public ElectronicSignatureTransferData ObjectToTransfer(ElectronicSignature signature, Guid currentTxnId)
    {
      var result = new ElectronicSignatureTransferData();
      result.SignatureStatus = signature.Status;
      result.SignedHash = signature.PackedSignature;

      var additionalUsersData = new AdditionalUsersData();
      foreach (SignatureStates state in ElectronicSignature.KnownStates)
      {
        Guid id;
        string username;
        AdditionalUserData additionalUserInfo;
        // When no state is pending, every state gets an empty id, an empty user name and null user
        // data, whatever log entries the signature holds.
        if (signature.PendingState == SignatureStates.None)
        {
          id = Guid.Empty;
          username = String.Empty;
          additionalUserInfo = null;
        }
        else if (signature.PendingState == state)
        {
          // A pending state has no log entry yet, so it takes the caller's current transaction id.
          id = currentTxnId;
          username = signature.PendingUser.Name;
          additionalUserInfo = new AdditionalUserData(signature.PendingUser);
        }
        else
        {
          ITransactionLogEntry logEntry = signature.GetLogEntry(state);
          if (logEntry == null)
          {
            id = Guid.Empty;
            username = String.Empty;
            additionalUserInfo = null;
          }
          else
          {
            id = logEntry.Id;
            username = logEntry.User.Name;
            additionalUserInfo = new AdditionalUserData(logEntry.User);
          }
        }

        // This is called for every known state, with null where no user applies.
        additionalUsersData.SetUserData(state,additionalUserInfo);
        
        // Any state other than Submitted, Reviewed or Approved adds user data but sets no id or
        // name field.
        switch (state)
        {
          case SignatureStates.Submitted:
            result.SubmitTransaction = id;            
            result.SubmitUserName = username;
            break;
          case SignatureStates.Reviewed:
            result.ReviewTransaction = id;
            result.ReviewUserName = username;
            break;
          case SignatureStates.Approved:
            result.ApproveTransaction = id;
            result.ApproveUserName = username;
            break;
        }
      }

      var writer = new CmDataWriter();
      // All per-state user data is written under one tag, and OuterXml turns the resulting
      // document into the stored string.
      writer.Target.WriteObject(AdditionalUserDataXmlTag, additionalUsersData);
      XmlDocument additionalDataXml = writer.XmlDocument;
      result.AdditionalUserData = additionalDataXml.OuterXml;

      return result;
    }

    #endregion
  }
}
