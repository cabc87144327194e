/*
 * Static helpers for the sequence editor. They decide what the user may do with injections, copy,
 * insert and append injections in a sequence, and open the data presentation frames for sequences,
 * methods and reports. Permission checks combine an injection's run status, its lock flag,
 * instrument state and named privileges, checked both through AccessCheck and on the sequence as
 * an item. Injection copies are built with a child filter that drops signal, spectral, audit and
 * MS raw children unless data is copied, and then the fields tied to a run are reset. The
 * sequence-based frame openers go through one private method that opens or reuses the sequence
 * frame, selects a category or object and activates the frame. Errors inside that method, and in
 * copy, insert and append, are reported instead of rethrown.
 */
using System;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using ClipboardManager = Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using ISignal = Mivotor.Chromeleon.Data.ISignal;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	/// <summary>
	/// Helper Class for the sequence window
	/// </summary>
	internal static class SequenceEditorHelper
	{
		#region Constants
		/// <summary>
		/// Number of adjacent injections that CheckAddNewInjectionPrivilege tests for Idle status:
		/// the one before the insert row and the one at it.
		/// </summary>
		private static readonly int m_InsertBoundaryCount = 2;
		/// <summary>
		/// Frame category chosen when injected data is opened, and when injections or channels are
		/// compared.
		/// </summary>
		private static readonly string m_DataProcessingCategoryId = "DataProcessing";
		#endregion

		#region Fields
        /// <summary>
        /// Shared instrument lookup that GetInstrument uses to resolve a sequence's instrument URI.
        /// </summary>
        private static readonly InstrumentAccess s_InstrumentAccess = new InstrumentAccess();
		#endregion

		#region Public Methods

		/// <summary>
		/// Casts the injection's numeric type value to SampleType and applies the same rule as the
		/// SampleType overload.
		/// </summary>
		public static bool InjectionTypeUsesLevels( IInjection injection )
		{
			return InjectionTypeUsesLevels( (SampleType)injection.Type.Value );
		}

		/// <summary>
		/// Reads the injection type through the grid record's sub-property column. A missing value
		/// gives false; otherwise the text is parsed back into a SampleType by name.
		/// </summary>
		public static bool InjectionTypeUsesLevels( Record record )
		{
			var propertyValue = record.GetValue( ColumnsSetupMixin.ColumnNameInjectionType + ColumnsSetupMixin.SubPropertyAccess );
			if( propertyValue == null )
				return false;

			var sampleType = ( SampleType )EnumHelper.GetEnumValue( propertyValue.ToString(), typeof( SampleType ) );
			var result = InjectionTypeUsesLevels( sampleType );
			return result;
		}

		/// <summary>
		/// Only Unknown, Qc and Sample return true; every other SampleType returns false.
		/// </summary>
		public static bool InjectionTypeUsesLevels( SampleType injectionType )
		{
			return injectionType == SampleType.Unknown || injectionType == SampleType.Qc ||
			       injectionType == SampleType.Sample;
		}

		/// <summary>
		/// Tries three sources in order: the sequence's resolved preferred channel, then the first
		/// finished-status channel among non-idle injections, then the first channel of any kind
		/// among them. A null sequence, or no channel found, gives an empty string, never null.
		/// </summary>
		public static string GetDefaultChannelName( ISequence sequence )
		{
			var result = string.Empty;

			if( sequence != null )
			{
				result = sequence.GetResolvedPreferredChannel();
				if( string.IsNullOrEmpty( result ) )
				{
					// Idle injections are left out of the channel search.
					var analyzedInjections = sequence.Injections.Cast<IInjection>().Where( item => !InjectionStatusHelper.IsIdle( item ) );
					IList<string> finishedStatusChannelNames;
					IList<string> allChannelNames;
					SequenceHelper.GetChannelNames( analyzedInjections, false, out finishedStatusChannelNames,
						out allChannelNames );
					result = finishedStatusChannelNames.FirstOrDefault();
					if( string.IsNullOrEmpty( result ) )
						result = allChannelNames.FirstOrDefault();
				}
				if( result == null )
				{
					result = string.Empty;
				}
			}

			return result;
		}

		/// <summary>
		/// Accepts a URI only when its scheme is chrom in any letter case, it names a host and it
		/// has at least one path segment. A null URI gives false.
		/// </summary>
		public static bool IsValidDataUri( Uri dataUri )
		{
			return dataUri != null && string.Equals( dataUri.Scheme, "chrom", StringComparison.OrdinalIgnoreCase ) &&
			       !string.IsNullOrEmpty( dataUri.Host ) && dataUri.Segments.Length > 0;
		}

		/// <summary>
		/// Resolves the sequence's instrument itself; the three-argument overload takes an
		/// instrument that is already resolved.
		/// </summary>
		public static bool IsDeletable( ISequence sequence, Record record )
		{
			return IsDeletable( sequence, record, GetInstrument( sequence ) );
		}

		public static bool IsDeletable( ISequence sequence, Record record, IInstrument instrument )
		{
			// A record whose data is not an injection is never deletable.
			var injection = record.GetData() as IInjection;
			return injection != null && IsDeletable( sequence, injection, instrument );
		}

		/// <summary>
		/// Deletion is allowed only when the injection is not preparing or running on the
		/// instrument, is not single-locked and is not synchronizing. It must also be not yet
		/// finished or interrupted, unless the user holds DeleteFinishedInjection on the sequence.
		/// Example: a finished injection without that privilege gives false.
		/// </summary>
		public static bool IsDeletable( ISequence sequence, IInjection injection, IInstrument instrument )
		{
			if(
				!( InjectionStatusHelper.IsPreparingOrRunning( injection, instrument ) ||
				   injection.SingleInjectionLocked ) )
			{
				var hasPrivilege = AccessCheck.HasPrivilege( sequence, "DeleteFinishedInjection" );
				if( hasPrivilege || !InjectionStatusHelper.IsFinishedOrInterrupted( injection ) )
				{
					return !InjectionStatusHelper.IsSynchronizing( injection, instrument );
				}
			}

			return false;
		}

		public static bool IsModifiable( ISequence sequence, Record record )
		{
			return IsModifiable( sequence, record, GetInstrument( sequence ) );
		}

		public static bool IsModifiable( ISequence sequence, Record record, IInstrument instrument )
		{
			var injection = record.GetData() as IInjection;
			return injection != null && IsModifiable( sequence, injection, instrument );
		}

		/// <summary>
		/// Same rule as IsDeletable, with ModifyFinishedInjection in place of the delete privilege.
		/// </summary>
		public static bool IsModifiable( ISequence sequence, IInjection injection, IInstrument instrument )
		{
			if(
				!( InjectionStatusHelper.IsPreparingOrRunning( injection, instrument ) ||
				   injection.SingleInjectionLocked ) )
			{
				bool hasPrivilege = AccessCheck.HasPrivilege( sequence, "ModifyFinishedInjection" );
				if( hasPrivilege || !InjectionStatusHelper.IsFinishedOrInterrupted( injection ) )
				{
					return !InjectionStatusHelper.IsSynchronizing( injection, instrument );
				}
			}

			return false;
		}

		/// <summary>
		/// Replaces injectionDestination with a copy of injectionSource at the destination's index
		/// in the same sequence. When copyData is true the filter keeps every child; otherwise
		/// signals, spectral fields, audit trails and MS raw items are left out of the copy.
		/// </summary>
		public static void CopyInjection( IInjection injectionDestination, IInjection injectionSource, bool copyData, bool copyMethods )
		{
			ISequence sequence;
			IInjection newInjection;
			int injectionPositionIndex;
			// The sequence comes from the destination's parent. A destination outside any sequence
			// fails at IndexOf, and that error is reported by the catch below.
			sequence = injectionDestination.Parent as ISequence;
			try
			{
				newInjection = new Injection(
					injectionSource,
					injectionSource.Name,
					injectionDestination.Parent,
					injectionSource.ParentRelation,
					child => copyData ||
					         (!( child is ISignal ) &&
					          !( child is ISpectralField ) &&
					          !( child is IAuditTrail ) &&
					          !( child is IMSRawItem )));

				// Set values need to reset to null when new injection
				if( injectionSource.Name.Length == 0 )
				{
					newInjection.Name = string.Empty;
				}

				// The copy is never left single-locked, so IsModifiable and IsDeletable can accept
				// it again.
				if( newInjection.SingleInjectionLocked )
				{
					newInjection.SingleInjectionLocked = false;
				}

				// The index must be read while the destination is still in the sequence, because
				// its parent is cleared below.
				injectionPositionIndex = sequence.Injections.IndexOf( injectionDestination );
				if(copyMethods) {
					// Methods are copied onto the new injection before the destination is detached
					// from the sequence.
					ClipboardManager.ClipboardManager.CopyInjectionMethods( injectionSource, newInjection );
				}

				//if we do not remove injectionDestination object from sequence, we will get an exception, because SequenceEditorForm group by gives wrong results since right, we have two injections with same primary key
				injectionDestination.Parent = null;
				// The copy takes the freed slot. For example, a destination at index 3 is detached
				// and the copy is moved to index 3.
				newInjection.MoveTo( injectionPositionIndex, sequence );

				// Without data, the copy is reset to an unrun state: no inject time, Idle status,
				// empty Guid, zero reinjections and zero auto-dilution ratio.
				if(!copyData)
				{
					newInjection.InjectTime.Value = null;
					newInjection.Status.Value = (int) InjectionStatus.Idle;
					newInjection.Guid.Value = string.Empty;
					newInjection.NumberOfReinjections.Value = 0;
					newInjection.AutoDilutionRatio.Value = 0;
				}
				else
				{
					// When data is copied, a copy taken from a running injection is marked
					// Interrupted, so the copy does not appear to be running.
					if(newInjection.Status.Value == (int) InjectionStatus.Running &&
						newInjection.Status.Value.HasValue &&
						newInjection.Status.Value.Value== (int) InjectionStatus.Running)
					{
						newInjection.Status.Value = (int) InjectionStatus.Interrupted;
					}
				}
			}
			catch( Exception e )
			{
				// A failure is reported to the user, and the method returns without rethrowing.
				ChromeleonExceptionHandler.ReportError( e );
			}
		}

		/// <summary>
		/// Uses the same copy and reset rules as the replacing overload. The copy is created with
		/// the sequence as its parent and moved to position, and no existing injection is removed.
		/// </summary>
		public static void CopyInjection( ISequence sequence, IInjection injectionSource, bool copyData, bool copyMethods, int position )
		{
			IInjection newInjection;
			try
			{
				newInjection = new Injection(
					injectionSource,
					injectionSource.Name,
					sequence,
					injectionSource.ParentRelation,
					child => copyData ||
					         (!( child is ISignal ) &&
					          !( child is ISpectralField ) &&
					          !( child is IAuditTrail ) &&
					          !( child is IMSRawItem )));

				// Set values need to reset to null when new injection
				if( injectionSource.Name.Length == 0 )
				{
					newInjection.Name = string.Empty;
				}

				if( newInjection.SingleInjectionLocked )
				{
					newInjection.SingleInjectionLocked = false;
				}

				if(copyMethods) {
					// Methods are copied before the move, in the same order as the replacing
					// overload.
					ClipboardManager.ClipboardManager.CopyInjectionMethods( injectionSource, newInjection );
				}

				newInjection.MoveTo( position, sequence );

				if(!copyData)
				{
					newInjection.InjectTime.Value = null;
					newInjection.Status.Value = (int) InjectionStatus.Idle;
					newInjection.Guid.Value = string.Empty;
					newInjection.NumberOfReinjections.Value = 0;
					newInjection.AutoDilutionRatio.Value = 0;
				}
				else
				{
					if(newInjection.Status.Value == (int) InjectionStatus.Running &&
						newInjection.Status.Value.HasValue &&
						newInjection.Status.Value.Value== (int) InjectionStatus.Running)
					{
						newInjection.Status.Value = (int) InjectionStatus.Interrupted;
					}
				}
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e );
			}
		}

		/// <summary>
		/// Inserts at atRow an unrun copy of the injection at fromRow, carrying the given position
		/// value. Data children are always left out; no flag controls this.
		/// </summary>
		public static void InsertInjection( ISequence sequence, int fromRow, int atRow, string newPosition )
		{
			try
			{
				// Inserting at a row between running and preparing injections is refused. The
				// exception is caught below and reported, not passed to the caller.
				if(
					InjectionStatusHelper.IsBetweenRunningAndPreparing( sequence.Injections[ atRow ] ) )
				{
					throw new InvalidOperationException(
						Resources.CannotInsertBeforePreparingInjection );
				}

				IInjection newInjection = new Injection(
					sequence.Injections[ fromRow ],
					sequence.Injections[ fromRow ].Name,
					sequence.Injections[ fromRow ].Parent,
					sequence.Injections[ fromRow ].ParentRelation,
					child => !( child is ISignal ) &&
					         !( child is ISpectralField ) &&
					         !( child is IAuditTrail ) &&
					         !( child is IMSRawItem ) );

				// Set values need to reset to null when new injection
				if( sequence.Injections[ fromRow ].Name.Length == 0 )
				{
					newInjection.Name = string.Empty;
				}

				if( newInjection.SingleInjectionLocked )
				{
					newInjection.SingleInjectionLocked = false;
				}

				// Every field tied to an earlier run is cleared here unconditionally, unlike
				// CopyInjection, which keeps them when data is copied.
				newInjection.Position.Value = newPosition;
				newInjection.Status.Value = (int) InjectionStatus.Idle;
				newInjection.InjectTime.Value = null;
				newInjection.Guid.Value = string.Empty;
				newInjection.NumberOfReinjections.Value = 0;
				newInjection.AutoDilutionRatio.Value = 0;

				// Both fromRow and atRow must be valid indices. An out-of-range row raises an
				// exception that the catch reports.
				newInjection.MoveTo( atRow, sequence );
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e );
			}
		}

		/// <summary>
		/// Creates a copy of injectionSource with sequence as its parent. No MoveTo is called, so
		/// the copy is placed wherever the Injection constructor puts it. Unlike CopyInjection, the
		/// name is kept even when empty.
		/// </summary>
		public static void AppendInjection( ISequence sequence, IInjection injectionSource, bool copyData, bool copyMethods )
		{
			IInjection injection;
			try
			{
				injection = new Injection(
					injectionSource,
					injectionSource.Name,
					sequence,
					injectionSource.ParentRelation,
					child => copyData ||
					         (!( child is ISignal ) &&
					          !( child is ISpectralField ) &&
					          !( child is IAuditTrail ) &&
					          !( child is IMSRawItem )));

				if( injection.SingleInjectionLocked )
				{
					injection.SingleInjectionLocked = false;
				}

				if(copyMethods) {
					ClipboardManager.ClipboardManager.CopyInjectionMethods( injectionSource, injection );
				}

				if(!copyData)
				{
					injection.Status.Value = (int) InjectionStatus.Idle;
					injection.InjectTime.Value = null;
					injection.Guid.Value = string.Empty;
					injection.NumberOfReinjections.Value = 0;
					injection.AutoDilutionRatio.Value = 0;
				}
				else
				{
					if(injection.Status.Value == (int) InjectionStatus.Running &&
						injection.Status.Value.HasValue &&
						injection.Status.Value.Value== (int) InjectionStatus.Running)
					{
						injection.Status.Value = (int) InjectionStatus.Interrupted;
					}
				}
			}
			catch( Exception e )
			{
				// The error is unwrapped through GetMeaningfulDataException before it is reported.
				ChromeleonExceptionHandler.ReportError( e.GetMeaningfulDataException() );
			}
		}

		/// <summary>
		/// Adds a new unrun injection with the given position value. An empty sequence gets a fresh
		/// unnamed injection whose Type takes the numeric default declared for the Type field.
		/// Otherwise the injection at fromRow is copied without its data children.
		/// </summary>
		public static void AppendInjection( ISequence sequence, int fromRow, string newPosition )
		{
			try
			{
				IInjection newInjection;
				// The count is taken before the new injection is created, so the name reset below
				// still knows the sequence started empty.
				var count = sequence.Injections.Count;
				if( sequence.Injections.Count == 0 )
				{
					newInjection = new Injection( string.Empty, sequence );

					var fields = newInjection.Sequence.Injections.Fields;

					// The Type field or its numeric definition may be missing; the type then keeps
					// whatever the constructor gave it.
					var typeField = fields[ "Type" ];
					if( typeField != null )
					{
						var typeDefinition = typeField.TypeDefinitionCollection[ typeField.MappingName ] as ITypeNumeric;
						if( typeDefinition != null )
						{
							if( typeDefinition.Default.HasValue )
							{
								newInjection.Type.Value = typeDefinition.Default;
							}
						}
					}
				}
				else
				{
					newInjection = new Injection(
						sequence.Injections[ fromRow ],
						sequence.Injections[ fromRow ].Name,
						sequence.Injections[ fromRow ].Parent,
						sequence.Injections[ fromRow ].ParentRelation,
						child => !( child is ISignal ) &&
						         !( child is ISpectralField ) &&
						         !( child is IAuditTrail ) &&
						         !( child is IMSRawItem ) );
				}

				// Set values need to reset to null when new injection
				if( sequence.Injections[ fromRow ].Name.Length == 0 || count == 0 )
				{
					newInjection.Name = string.Empty;
				}

				if( newInjection.SingleInjectionLocked )
				{
					newInjection.SingleInjectionLocked = false;
				}

				newInjection.Position.Value = newPosition;
				newInjection.Status.Value = (int) InjectionStatus.Idle;
				newInjection.InjectTime.Value = null;
				newInjection.Guid.Value = string.Empty;
				newInjection.NumberOfReinjections.Value = 0;
				newInjection.AutoDilutionRatio.Value = 0;
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e.GetMeaningfulDataException() );
			}
		}

		/// <summary>
		/// Adding at row 0 or before is always allowed. At later rows it is allowed with the
		/// AddNewInjection privilege, when at least one of the injections at atRow - 1 and atRow is
		/// not Idle, or with the item-level AddNewInjection privilege. Example: atRow 3 checks
		/// indices 2 and 3; if both are Idle and neither privilege is held, the result is false.
		/// </summary>
		public static bool CheckAddNewInjectionPrivilege( ISequence sequence, int atRow )
		{
			return atRow <= 0 ||
			       AccessCheck.HasPrivilege( sequence, "AddNewInjection" ) ||
			       !sequence.Injections.Cast<IInjection>().Skip( atRow - 1 ).Take( m_InsertBoundaryCount ).All(
			       injection => injection.Status.Value == (int) InjectionStatus.Idle ) ||
			       sequence.HasItemPrivilege( "AddNewInjection" );
		}

		/// <summary>
		/// Without the general InsertInjectionBetweenFinished privilege, two positions need the
		/// item-level privilege: the top, above a finished or interrupted injection, and any row
		/// between two such injections. Every other position is allowed. Example with 5 injections:
		/// atRow 0 checks only index 0, atRow 3 checks indices 2 and 3, and atRow 5 has no
		/// injection after it and returns true.
		/// </summary>
		public static bool CheckInsertInjectionBetweenFinishedPrivilege( ISequence sequence, int atRow )
		{
			if(!AccessCheck.HasPrivilege( sequence, "InsertInjectionBetweenFinished" ) )
			{
				// injectionBefore is null both at row 0 and at or past the end, so inserting at
				// the end never needs the privilege.
				var injectionBefore = ( atRow > 0 && atRow < sequence.Injections.Count ? sequence.Injections[ atRow - 1 ] : null );
				var injectionAfter = ( atRow < sequence.Injections.Count ? sequence.Injections[ atRow ] : null );

				var isAfterFinishedOrInterrupted = injectionAfter != null && InjectionStatusHelper.IsFinishedOrInterrupted( injectionAfter );
				if( injectionBefore == null && isAfterFinishedOrInterrupted ||
				    injectionBefore != null && InjectionStatusHelper.IsFinishedOrInterrupted( injectionBefore ) &&
				    isAfterFinishedOrInterrupted )
				{
					return sequence.HasItemPrivilege( "InsertInjectionBetweenFinished" );
				}
			}

			return true;
		}

		public static void ShowMessageBoxUsingFormat([NotNull] Control control, [NotNull] string format, [NotNull] string text)
		{
            // The text is passed as the first format argument, so a format holding {0} shows it in
            // place. The box is owned by control and titled with the product name.
            string display = string.Format( CultureInfo.CurrentCulture, format, text);
            // setting the owner of the message box
            MessageBox.Show(control,
                display,
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                default(MessageBoxOptions));
        }

		public static void ShowCannotDeleteMessageBox(IDataItem dataItem, Control control)
		{
			// The message depends on privilege: users with DeleteFinishedInjection get the general
			// message, others get the one about finished injections.
			var message = AccessCheck.HasPrivilege( dataItem, "DeleteFinishedInjection" )
				? Resources.CannotDeleteInjections
				: Resources.CannotDeleteFinishedInjections;
            MessageBox.Show(control, 
                message, 
                Application.ProductName, 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                default(MessageBoxOptions));
		}

		/// <summary>
		/// The box is owned by control and offers Yes and No, with Yes as the default button.
		/// </summary>
		public static DialogResult ShowYesNoMessageBox( [NotNull] Control control, [NotNull] string text )
		{
			// setting the owner of the Yes/No message box
			return MessageBox.Show( control, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, default(MessageBoxOptions) );
		}

		/// <summary>
		/// Opens the sequence frame with the given channels overlaid for the injection, named after
		/// the injection's first signal or empty when it has none. The frame switches to the data
		/// processing category.
		/// </summary>
		public static bool TryOpenChannelsComparePresentationFrame(
			IInjection injection,
			IEnumerable<string> channels )
		{
			if( injection == null )
			{
				throw new ArgumentNullException("injection");
			}
			if( channels == null )
			{
				throw new ArgumentNullException("channels");
			}

			// A parent that is not a sequence gives null here. The shared opener then reports an
			// invalid sequence and returns false.
			var sequence = injection.Parent as ISequence;
			string name;
			if(injection.Signals.Count > 0)
			{
				name = injection.Signals[0].Name;
			}
			else
			{
				name = string.Empty;
			}
			return TryOpenDataPresentationFrame(sequence,
				() => FrameManager.OpenSequenceFrameWithOverlayChannels(sequence, injection, name, null, channels),
				m_DataProcessingCategoryId,
				string.Empty,
				null);
		}

        /// <summary>
        /// Follows the same pattern as the channel comparison, but overlays other injections on one
        /// channel.
        /// </summary>
        public static bool TryOpenInjectionsComparePresentationFrame(
			IInjection injection,
			IEnumerable<IInjection> injections,
			string channelName)
		{
			if( injection == null )
			{
				throw new ArgumentNullException( "injection" );
			}
			if( injections == null )
			{
				throw new ArgumentNullException( "injections" );
			}

			var sequence = injection.Parent as ISequence;
			return TryOpenDataPresentationFrame(sequence,
				() => FrameManager.OpenSequenceFrameWithOverlayInjections(sequence, injection, channelName, null, injections),
				m_DataProcessingCategoryId,
				string.Empty,
				null);
		}

		/// <summary>
		/// Opens the sequence frame at the injection without selecting any category or object. An
		/// injection outside a sequence gives false without an error report.
		/// </summary>
		public static bool TryOpenInjectionListPresentationFrame( IInjection injection, string channel)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			var sequence = injection.Parent as ISequence;

			if (sequence == null)
			{
				return false;
			}

			return TryOpenDataPresentationFrame(sequence, injection, null, string.Empty, string.Empty, channel);
		}

		public static bool TryOpenDataPresentationFrame( IInjection injection, string channel )
		{
			if( injection == null )
			{
				throw new ArgumentNullException( "injection" );
			}

			var sequence = injection.Parent as ISequence;
			// Only injections that have an inject time open on the data processing category. An
			// empty category leaves the frame's category unchanged.
			var categoryId = injection.InjectTime.Value.HasValue ? m_DataProcessingCategoryId : string.Empty;

			if( sequence == null )
			{
				return false;
			}

			return TryOpenDataPresentationFrame( sequence, injection, null, categoryId, string.Empty, channel );
		}

		/// <summary>
		/// Each single-item opener below throws on null input, then opens and activates its frame,
		/// reporting any failure and returning false.
		/// </summary>
		public static bool TryOpenDataPresentationFrame(IProcessingMethod processingMethod)
		{
			if( processingMethod == null )
			{
				throw new ArgumentNullException( "processingMethod" );
			}

			try
			{
				var frame = FrameManager.OpenProcessingMethod(processingMethod);
				frame.ActivateFrame();
				return true;
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e );
			}

			return false;
		}

		public static bool TryOpenDataPresentationFrame(IInstrumentMethod instrumentMethod)
		{
			if(instrumentMethod == null)
			{
				throw new ArgumentNullException("instrumentMethod");
			}

			try
			{
				var frame = FrameManager.OpenInstrumentMethodFrame(instrumentMethod);
				frame.ActivateFrame();
				return true;
			}
			catch(Exception exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}

			return false;
		}

		public static bool TryOpenDataPresentationFrame( IReportDefinition reportDefinition )
		{
			if( reportDefinition == null )
			{
				throw new ArgumentNullException( "reportDefinition" );
			}

            try
            {
                var frame = FrameManager.OpenReportDefinition(reportDefinition);
                frame.ActivateFrame();
                return true;
            }
            catch( Exception e )
            {
                ChromeleonExceptionHandler.ReportError( e );
            }

			return false;
		}

		public static bool TryOpenDataPresentationFrame( ISequence sequence, IReportDefinition externalReport )
		{
			if( sequence == null )
			{
				throw new ArgumentNullException( "sequence" );
			}

			try
			{
				// Opens the sequence frame and forces its window to repaint before switching to
				// the PrinterLayout category.
				var frame = FrameManager.OpenFrame( sequence );
				frame.ActivateFrame();
				frame.Window.Update();
				frame.SelectActiveCategory( "PrinterLayout" );

				return true;
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e );
			}

			return false;
		}

		public static bool TryOpenDataPresentationFrame( ISequence sequence, IDataPresentationLayout layout )
		{
			if( sequence == null )
			{
				throw new ArgumentNullException( "sequence" );
			}

			try
			{
				var frame = FrameManager.OpenFrame( sequence );
				// In this overload the category is selected before the frame is activated.
				frame.SelectActiveCategory( "DataProcessing" );
				frame.ActivateFrame();

				return true;
			}
			catch( Exception e )
			{
				ChromeleonExceptionHandler.ReportError( e );
			}

			return false;
		}

		public static bool TryOpenDataPresentationFrame( IElectronicReport electronicReport )
		{
			if( electronicReport == null )
			{
				throw new ArgumentNullException( "electronicReport" );
			}

			try
			{
				var frame = FrameManager.OpenElectronicReport(electronicReport);
				frame.ActivateFrame();
				return true;
			}
			catch (Exception e)
			{
				ChromeleonExceptionHandler.ReportError(e);
			}

            return false;
		}

		public static bool TryOpenDataPresentationFrame( ISpectraLibrary spectralLibrary )
		{
			if( spectralLibrary == null )
			{
				throw new ArgumentNullException( "spectralLibrary" );
			}

			try
			{
				var frame = FrameManager.OpenSpectralLibrary(spectralLibrary);
				frame.ActivateFrame();
				return true;
			}
			catch (Exception e)
			{
				ChromeleonExceptionHandler.ReportError(e);
			}

			return false;
		}

		/// <summary>
		/// Opens view settings in the frame of their owner. A sequence owner opens at its first
		/// injected injection, or at its first injection if none was injected, on the default
		/// channel. An injection query owner opens a query frame; any other owner gives false.
		/// </summary>
		public static bool TryOpenDataPresentationFrame( IDataPresentationLayout viewSettings )
		{
			if( viewSettings == null )
			{
				throw new ArgumentNullException( "viewSettings" );
			}

			var sequence = viewSettings.Parent as ISequence;
			if( sequence != null )
			{
				var injection = sequence.Injections.FirstOrDefault( item => item.InjectTime.Value != null ) ??
				                sequence.Injections.FirstOrDefault();
				var channel = GetDefaultChannelName(sequence);
				// When there is no injection, or it was never injected, no category is selected.
				var categoryId = injection != null && injection.InjectTime.Value.HasValue ? m_DataProcessingCategoryId : string.Empty;

				return TryOpenDataPresentationFrame(sequence,
					() => FrameManager.OpenSequenceFrame(sequence, injection, channel, viewSettings),
					categoryId,
					string.Empty,
					null);
			}

			var queryItem = viewSettings.Parent as IInjectionQueryDataItem;
			if(queryItem != null)
			{
				try
				{
					var frame = FrameManager.OpenQueryFrame( queryItem, viewSettings );
					frame.ActivateFrame();
					return true;
				}
				catch( Exception e )
				{
					ChromeleonExceptionHandler.ReportError( e );
				}
			}


			return false;
		}

		/// <summary>
		/// Removes and disposes every item after index downTo, walking from the end so lower
		/// indices stay valid. Example: with 6 items and downTo 2, indices 5, 4 and 3 are removed.
		/// The click handler is detached before each item is disposed.
		/// </summary>
		public static void RemoveMenuItems( ToolStripItemCollection dropDownItems, int downTo, EventHandler onClick )
		{
			var count = dropDownItems.Count;
			for( var index = count - 1; index > downTo; index-- )
			{
				var menuItem = dropDownItems[ index ];
				menuItem.Click -= onClick;
				dropDownItems.RemoveAt( index );
				menuItem.Dispose();
			}
		}

		/// <summary>
		/// Adds one menu item for a channel. The item is made bold when the channel name taken from
		/// its display text equals the sequence's resolved preferred channel.
		/// </summary>
		public static void AssignSignalMenuItem( ISequence sequence, ToolStripItemCollection dropDownItems, string channelDisplayName, EventHandler onClick, object tag )
		{
			var menuItem = dropDownItems.Add( channelDisplayName );
			menuItem.Click += onClick;
			menuItem.Tag = tag;

			// bold the default channel menu item
			var defaultChannelName = sequence.GetResolvedPreferredChannel();
			if( !string.IsNullOrEmpty( defaultChannelName ) )
			{
				var channelName = ChannelHelpers.GetChannelName( channelDisplayName );
				if( defaultChannelName == channelName )
				{
					menuItem.Font = new Font( menuItem.Font, FontStyle.Bold );
				}
			}
		}

		/// <summary>
		/// Builds the values start through start + count - 1, each labeled with its current-culture
		/// text. For example, start 1 and count 3 give 1, 2 and 3. A count of zero or less throws.
		/// </summary>
		public static DiscreteValueCollection<double> AssignIntegerEnumeration( int start, int count )
		{
			if( count <= 0 )
			{
				throw new ArgumentOutOfRangeException( "count" );
			}

			var result = new DiscreteValueCollection<double>();
			foreach( var i in Enumerable.Range( start, count ) )
			{
				result.Add(
					new DiscreteValue<double>(
						i,
						i.ToString( CultureInfo.CurrentCulture ) ) );
			}

			return result;
		}

        /// <summary>
        /// Returns an empty string when the field has no type definition under name or the
        /// definition is not numeric.
        /// </summary>
        public static string MakeColumnHeaderText( IField field, string name )
        {
            var columnHeaderText = string.Empty;

            if( field.TypeDefinitionCollection.ContainsKey( name ) )
            {
                var typeNumeric = field.TypeDefinitionCollection[ name ] as ITypeNumeric;

                columnHeaderText = MakeColumnHeaderText(field, typeNumeric);
            }

            return columnHeaderText;
        }

        public static string MakeColumnHeaderText(IField field, ITypeNumeric type)
        {
            string columnHeaderText = string.Empty;

            // A header is built only for a numeric type that has a default unit and whose discrete
            // values are not all named. It is the field's short name followed by the unit
            // formatted through UnitsFormat.
            if((type != null) && (type.DefaultUnit.Length > 0) && (!type.DiscreteValues.HasNamedValuesOnly))
            {
                columnHeaderText = field.ShortName;
                columnHeaderText += string.Format(CultureInfo.CurrentCulture, Resources.UnitsFormat, type.DefaultUnit);
            }

            return columnHeaderText;
        }

        /// <summary>
        /// Marks as Interrupted every injection whose status reads as Preparing or Running.
        /// Injections whose status cannot be read are skipped, and a null sequence does nothing.
        /// </summary>
        public static void FixRunningPreparing( ISequence sequence )
        {
            if (sequence != null)
            {
                var errorInjections =
                    sequence.Injections.Cast<IInjection>().Where(
                        injection =>
                            { InjectionStatus status;
                                return InjectionStatusHelper.TryGetStatus(injection, out status) &&
                                       ( status == InjectionStatus.Preparing || status == InjectionStatus.Running );

                            }).ToList();

                if ( errorInjections.Count > 0 )
                {
                    try
                    {
                        FrameTransactionContext context = DataTransactionContext.GetTxContext( sequence);
                        // A cache transaction scope is opened only when the sequence has a
                        // transaction context with no modified items yet. Otherwise the status
                        // changes are written without a scope of their own. The scope has no time
                        // limit and takes locks late.
                        using (var scope = context != null && context.AllModifiedDataItems.Count() == 0 ? 
                            new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Late) : null)
                        {
                            foreach (IInjection injection in errorInjections)
                            {
                                injection.Status.Value = (int)InjectionStatus.Interrupted;
                            }

                            if (scope != null)
                            {
                                scope.Complete();
                            }
                        }
                    }
                    catch( Exception exception )
                    {
                        ChromeleonExceptionHandler.ReportError( exception.GetMeaningfulDataException(), ErrorReportMode.None );
                    }
                }
            }
        }
		#endregion

		#region Public Static Members

		/// <summary>
		/// The three finders search the control's ancestors, not the control itself.
		/// </summary>
		public static ISequenceViewHost FindSequenceViewHost( Control control )
		{
			return FindParent<ISequenceViewHost>( control );
		}

        public static IMultiMessageBarController FindMessageBarController(Control control)
		{
			return FindParent<IMultiMessageBarController>( control );
		}

		public static SequenceEditorViewControl FindSequenceEditor( Control control )
		{
			return FindParent<SequenceEditorViewControl>( control );
		}

		/// <summary>
		/// Resolves the instrument through the injection's sequence.
		/// </summary>
		public static IInstrument GetInstrument( IInjection injection )
		{
			return GetInstrument( ( (IDataItem)injection ).Sequence );
		}

		/// <summary>
		/// Returns null for a null sequence, a sequence without an instrument URI, or a URI that
		/// the instrument lookup cannot find.
		/// </summary>
		public static IInstrument GetInstrument( [CanBeNull] ISequence sequence )
		{
		    var instrumentUri = sequence != null ? sequence.InstrumentUri : null;
		    IInstrument instrument;
		    if (instrumentUri != null && s_InstrumentAccess.TryFindInstrument(instrumentUri, out instrument))
		    {
		        return instrument;
		    }
		    return null;
		}

		/// <summary>
		/// Raises the row height only when at least one injection has signals. This method never
		/// lowers the height.
		/// </summary>
		public static void OptimizeDefaultRowHeight( ISequence sequence, GridGroupingControl grid )
		{
			if( sequence != null && grid != null )
			{
				var containsSignals = sequence.Injections.Cast<IInjection>()
					.Any( injection => injection.Signals.Count > 0 );

				if( containsSignals )
				{
					SetDefaultGridRowHeight( grid );
				}
			}
		}

		public static void SetDefaultGridRowHeight( GridGroupingControl grid )
		{
			// The height is one and a half times the layout default, using integer division. For
			// example, 21 gives 21 + 10 = 31.
			var expectedHeight =
				SequenceEditorViewLayout.DefaultRecordRowHeight + SequenceEditorViewLayout.DefaultRecordRowHeight / 2;

			var table = grid.Table;
			// The height is assigned only when it differs from the current value.
			if( table.DefaultRecordRowHeight != expectedHeight )
				table.DefaultRecordRowHeight = expectedHeight;
		}
		#endregion

		#region Private Static Methods

		/// <summary>
		/// Walks up the parent chain and returns the first ancestor that is a T, or null when there
		/// is none. The control itself is never tested, and it must not be null.
		/// </summary>
		private static T FindParent<T>( Control control ) where T : class 
		{
		    T result;
			for( result = null; control.Parent != null; control = control.Parent )
			{
				result = control.Parent as T;
				if( result != null )
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Opens the plain sequence frame at an injection and channel, with no view settings.
		/// </summary>
		private static bool TryOpenDataPresentationFrame(
			ISequence sequence,
			IInjection injection,
			OtherContextData otherData,
			string categoryId,
			string objectId,
            string channel)
		{
			return TryOpenDataPresentationFrame(sequence,
				() =>
				{
					return FrameManager.OpenSequenceFrame( sequence, injection, channel, null );
				},
				categoryId,
				objectId,
				otherData);
		}

		/// <summary>
		/// Runs openFunc, then applies the other context data, category and object when they are
		/// given. The sequence is required: a null one raises an error that is reported and gives
		/// false.
		/// </summary>
		private static bool TryOpenDataPresentationFrame(
			ISequence sequence,
			Func<FrameInfo> openFunc,
			string categoryId,
			string objectId,
			OtherContextData otherData)
		{
			try
			{
				if( sequence == null )
				{
					throw new InvalidOperationException( Resources.InvalidSequenceError );
				}

				// This is true when the sequence has no frame yet. A new frame is activated and
				// repainted before its category and object are chosen. A frame that already
				// existed is activated only after them.
				var isFrameOpenedBefore = FrameManager.FindFrameOfItem( sequence ) == null;

				var frame = openFunc();

				if (isFrameOpenedBefore)
				{
					frame.ActivateFrame();
					frame.Window.Update();
				}

				if( otherData != null )
				{
					frame.SetOtherData( otherData );
				}

				if( !string.IsNullOrEmpty( categoryId ) )
				{
					frame.SelectActiveCategory( categoryId );
				}

				if( !string.IsNullOrEmpty( objectId ) )
				{
					frame.SelectActiveObject( objectId );
				}

				if (!isFrameOpenedBefore)
				{
					frame.ActivateFrame();
				}

				return true;
			}
			catch( Exception e )
			{
				// Errors from openFunc or from the frame calls are reported, and the method
				// returns false.
				ChromeleonExceptionHandler.ReportError( e );
			}

			return false;
		}

#endregion

    }
}
