/*
 * Holds the inputs for a preflight check of an instrument method. The method record, preflight
 * type, instrument status, logon data and access control entries are fixed at construction. The
 * parsed method, its kind, original URL, symbol table and preflight command stay settable so that
 * later steps can fill them in. The two constructors differ only in whether the method kind is
 * given; the one that takes it also copies the method out of the record.
 */
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

using IInstrumentMethodType = Mivotor.Chromeleon.Data.IInstrumentMethod;

namespace Mivotor.Chromeleon.Instruments.Server
{
   internal class InstrumentMethodCheckParameters
   {
      private readonly IInstrumentMethodType m_InstrumentMethod;
      private readonly PreflightType m_PreflightType;
      private Uri m_OriginalUrl;
      /// <summary>
      /// Starts out null under the second constructor until a caller assigns it through the Method
      /// setter.
      /// </summary>
      private IMethod m_Method;
      /// <summary>
      /// Keeps the enum's default value when the second constructor is used.
      /// </summary>
      private ProgramKind m_MethodKind;
      private readonly InstrumentStatus m_Instrument;
      private ISymbolTable m_SymbolTable;
      private readonly LogonUserData m_UserData;
      /// <summary>
      /// Unlike the other constructor arguments, this one is not null-checked, so it can be null.
      /// </summary>
      private readonly IEnumerable<IAccessControlEntry> m_AccessControlList;

      private string m_PreflightCommand;

      /// <summary>
      /// Throws ArgumentNullException for a null method record, instrument or user data before any
      /// field is set. This means a failed call leaves no partly built object.
      /// </summary>
      public InstrumentMethodCheckParameters(IInstrumentMethodType instrumentMethod,
                                             PreflightType preflightType,
                                             ProgramKind methodKind,
                                             InstrumentStatus instrument,
                                             LogonUserData userData,
                                             IEnumerable<IAccessControlEntry> accessControlList)
      {
         if (instrumentMethod == null)
         {
            throw new ArgumentNullException("instrumentMethod");
         }

         if (instrument == null)
         {
            throw new ArgumentNullException("instrument");
         }

         if (userData == null)
         {
            throw new ArgumentNullException("userData");
         }

         m_InstrumentMethod = instrumentMethod;
         // Reads the method from the record only once, so a later change to the record's Method
         // property is not seen here unless the setter is used.
         m_Method = instrumentMethod.Method;
         m_PreflightType = preflightType;
         // Goes through the property setter, which only stores the value in the field.
         MethodKind = methodKind;
         m_Instrument = instrument;
         m_UserData = userData;
         m_AccessControlList = accessControlList;
      }

      /// <summary>
      /// Runs the same argument checks but leaves Method and MethodKind unset for the caller to
      /// supply.
      /// </summary>
      public InstrumentMethodCheckParameters(IInstrumentMethodType instrumentMethod,
                                             PreflightType preflightType,
                                             InstrumentStatus instrument,
                                             LogonUserData userData,
                                             IEnumerable<IAccessControlEntry> accessControlList)
      {
         if (instrumentMethod == null)
         {
            throw new ArgumentNullException("instrumentMethod");
         }

         if (instrument == null)
         {
            throw new ArgumentNullException("instrument");
         }

         if (userData == null)
         {
            throw new ArgumentNullException("userData");
         }

         m_InstrumentMethod = instrumentMethod;
         m_PreflightType = preflightType;
         m_Instrument = instrument;
         m_UserData = userData;
         m_AccessControlList = accessControlList;
      }

      public IInstrumentMethodType InstrumentMethod
      {
         get { return m_InstrumentMethod; }
      }

      public PreflightType PreflightType
      {
         get { return m_PreflightType; }
      }

      /// <summary>
      /// Stays null until a caller sets it; neither constructor assigns it.
      /// </summary>
      public Uri OriginalUrl
      {
         get { return m_OriginalUrl; }
         set { m_OriginalUrl = value; }
      }

      public IMethod Method
      {
         get { return m_Method; }
         set { m_Method = value; }
      }

      public ProgramKind MethodKind
      {
         get { return m_MethodKind; }
         set { m_MethodKind = value; }
      }

      public InstrumentStatus Instrument
      {
         get { return m_Instrument; }
      }

      /// <summary>
      /// Null after construction and filled in only through the setter.
      /// </summary>
      public ISymbolTable SymbolTable
      {
         get { return m_SymbolTable; }
         set { m_SymbolTable = value; }
      }

      public LogonUserData UserData
      {
         get { return m_UserData; }
      }

      public IEnumerable<IAccessControlEntry> AccessControlList
      {
         get { return m_AccessControlList; }
      }

      /// <summary>
      /// Null after construction and filled in only through the setter.
      /// </summary>
      public string PreflightCommand
      {
         get { return m_PreflightCommand; }
         set { m_PreflightCommand = value; }
      }
   }
}
