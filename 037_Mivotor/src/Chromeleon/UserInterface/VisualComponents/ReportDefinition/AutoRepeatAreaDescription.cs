/*
 * Holds the settings of one auto-repeat area on a report sheet: the template cell range, the
 * repeat type (such as channels, injections, components or peaks), five per-type settings objects,
 * and layout options for page breaks, inserted lines and split tables. Property setters flag
 * modification and raise PropertyChanged, this object re-raises the settings objects'
 * PropertyChanged events, and IsModified combines their flags with its own. Rendering and
 * injection bookkeeping go to an AutoRepeatAreaRenderer created on first use. Sheet commands pass
 * through MayExecute, Execute and QueryStatus, which read or change the sheet's cell selection and
 * record undo commands. State loads from XML (ReadXml) or a serialization source (ReadFrom), both
 * turning no repeat type combined with channel repeating into plain channel repeating, and WriteTo
 * saves it with an extra widened copy of the area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Xml;


using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;

using IComponent = Mivotor.Chromeleon.Data.IComponent;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
	/// <summary>
	/// The data contract attribute names GetKnownTypes, the static method below that lists the
	/// extra types used for serialization.
	/// </summary>
	[CmDataContract( KnownTypes = "GetKnownTypes" )]
	internal class AutoRepeatAreaDescription : IAutoRepeatAreaDescription, ICM6Deserializable, ICloneable, IChangeCommandTarget, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable
	{
		#region fields

		/// <summary>
		/// Owning sheet, readonly and set only by the constructors, so ReadFrom and ReadXml keep
		/// it. The copy constructor takes it from the source with an 'as' cast, so it is null when
		/// that sheet is not a SheetDescription.
		/// </summary>
		private readonly SheetDescription m_SheetDescription;
		/// <summary>
		/// Only this object's own flag; the IsModified property also takes in the flags of the five
		/// settings objects.
		/// </summary>
		private bool m_IsModified;


		/// <summary>
		/// Wraps the repeat type for serialization and starts as DoNotRepeat, so a new description
		/// does not repeat until a type and an area are set.
		/// </summary>
		private EnumSerializationAdapter<AutoRepeatType> m_AutoRepeatType = new EnumSerializationAdapter<AutoRepeatType>( Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.AutoRepeatType.DoNotRepeat);
		private bool m_CombineWithChannelRepeating;

		/// <summary>
		/// Template area; null means no area, which turns auto-repeating off and makes MayExecute
		/// refuse release, show and setup.
		/// </summary>
		private CellRange m_AutoRepeatArea;
		private AutoRepeatChannelSettings m_AutoRepeatChannelSettings;
		private AutoRepeatInjectionSettings m_AutoRepeatInjectionSettings;
		private AutoRepeatComponentSettings m_AutoRepeatComponentSettings;
		private AutoRepeatPeakSettings m_AutoRepeatPeakSettings;
		private AutoRepeatGroupSettings m_AutoRepeatGroupSettings;

		private bool m_InsertPageBreak;
		/// <summary>
		/// The NumberOfLinesToInsert setter keeps this at zero or more.
		/// </summary>
		private int m_NumberOfLinesToInsert = 0;
		private bool m_AvoidSplitTables;

		/// <summary>
		/// Excluded from serialization; the Renderer property creates it on demand.
		/// </summary>
		[NonSerialized]
		private AutoRepeatAreaRenderer m_Renderer;

		#endregion fields

		/// <summary>
		/// Creates the five settings objects; four get this instance as owner, the group settings
		/// none. Their events are not hooked here; the calling constructors do that afterwards.
		/// </summary>
		private AutoRepeatAreaDescription()
		{
			this.m_AutoRepeatChannelSettings = new AutoRepeatChannelSettings(this);
			this.m_AutoRepeatInjectionSettings = new AutoRepeatInjectionSettings(this);
			this.m_AutoRepeatComponentSettings = new AutoRepeatComponentSettings(this);
			this.m_AutoRepeatPeakSettings = new AutoRepeatPeakSettings(this);
			this.m_AutoRepeatGroupSettings = new AutoRepeatGroupSettings();
		}

		/// <summary>
		/// A null sheet throws ArgumentNullException. The settings events are hooked last so later
		/// changes inside them are re-raised by this object.
		/// </summary>
		public AutoRepeatAreaDescription( SheetDescription sheetDescription )
			: this()
		{
			if (null == sheetDescription)
			{
				throw new ArgumentNullException( "sheetDescription" );
			}

			this.m_SheetDescription = sheetDescription;

			this.HookPropertyChangedEvents();
		}

		/// <summary>
		/// Copies every setting through Update, which uses the property setters and so marks the
		/// copy modified; IsModified = false then clears that flag here and in all five settings
		/// objects, so a new clone starts unmodified.
		/// </summary>
		private AutoRepeatAreaDescription( AutoRepeatAreaDescription other )
			: this()
		{
			this.m_SheetDescription = other.SheetDescription as SheetDescription;

			this.Update( other );

			this.IsModified = false;

			this.HookPropertyChangedEvents();
		}

		public ISheetDescription SheetDescription
		{
			get
			{
				return this.m_SheetDescription;
			}
		}

		#region interface IAutoRepeatAreaDescription

		/// <summary>
		/// Gets or sets the CellRange containing the template area.
		/// </summary>
		/// <value>The CellRange containing the template area.</value>
		public CellRange AutoRepeatArea
		{
			get
			{
				return m_AutoRepeatArea;
			}
			set
			{
				// Skips an equal non-null area. Null assigned over null still passes, so it clears
				// the rendered area and marks the description modified again.
				if( this.m_AutoRepeatArea != null && value != null && this.m_AutoRepeatArea.Equals( value ) )
				{
					return;
				}

				// Removes what the renderer produced for the old area before the range changes.
				this.Renderer.ClearAutorepeatedArea();

				this.m_AutoRepeatArea = value;
				IsModified = true;
				NotifyPropertyChanged( "AutoRepeatArea" );
			}
		}

		public AutoRepeatType AutoRepeatType
		{
			get
			{
				return this.m_AutoRepeatType.Value;
			}
			set
			{
				if( value != this.m_AutoRepeatType.Value )
				{
					this.m_AutoRepeatType.Value = value;
					IsModified = true;
					NotifyPropertyChanged( "AutoRepeatType" );
				}
			}
		}

		public bool IsAutoRepeatingEnabled
		{
			get
			{
				// Needs both an area and a real repeat type; e.g. an area with RepeatPeaks gives
				// true, the same area with DoNotRepeat or UnknownEnumValue gives false.
				if( this.AutoRepeatArea == null )
				{
					return false;
				}
				if( this.AutoRepeatType == AutoRepeatType.DoNotRepeat ||
					this.AutoRepeatType == AutoRepeatType.UnknownEnumValue)
				{
					return false;
				}
				return true;
			}
		}

		public bool CombineWithChannelRepeating
		{
			get
			{
				return this.m_CombineWithChannelRepeating;
			}
			set
			{
				if( value != this.m_CombineWithChannelRepeating )
				{
					this.m_CombineWithChannelRepeating = value;
					IsModified = true;
					NotifyPropertyChanged( "CombineWithChannelRepeating" );
				}
			}
		}

		public IAutoRepeatChannelSettings AutoRepeatChannelSettings
		{
			get
			{
				return this.m_AutoRepeatChannelSettings;
			}
		}

		public IAutoRepeatInjectionSettings AutoRepeatInjectionSettings
		{
			get
			{
				return this.m_AutoRepeatInjectionSettings;
			}
		}

		public IAutoRepeatComponentSettings AutoRepeatComponentSettings
		{
			get
			{
				return this.m_AutoRepeatComponentSettings;
			}
		}

		public IAutoRepeatPeakSettings AutoRepeatPeakSettings
		{
			get
			{
				return this.m_AutoRepeatPeakSettings;
			}
		}

		public IAutoRepeatGroupSettings AutoRepeatGroupSettings
		{
			get
			{
				return this.m_AutoRepeatGroupSettings;
			}
		}


		public bool InsertPageBreak
		{
			get
			{
				return this.m_InsertPageBreak;
			}
			set
			{
				if( this.m_InsertPageBreak != value )
				{
					this.m_InsertPageBreak = value;
					this.IsModified = true;
					NotifyPropertyChanged( "InsertPageBreak" );
				}
			}
		}

		public int NumberOfLinesToInsert
		{
			get
			{
				return this.m_NumberOfLinesToInsert;
			}
			set
			{
				// Zero is allowed; a negative value throws ArgumentException with the formatted
				// resource message and leaves the field unchanged.
				if( value < 0 )
				{
					throw new ArgumentException( string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_VALUE_TOO_SMALL, value ) );
				}

				if( this.m_NumberOfLinesToInsert != value )
				{
					this.m_NumberOfLinesToInsert = value;
					IsModified = true;
					NotifyPropertyChanged( "NumberOfLinesToInsert" );
				}
			}
		}

		public bool AvoidSplitTables
		{
			get
			{
				return this.m_AvoidSplitTables;
			}
			set
			{
				if( value != this.m_AvoidSplitTables )
				{
					this.m_AvoidSplitTables = value;
					IsModified = true;
					NotifyPropertyChanged( "AvoidSplitTables" );
				}
			}
		}

		/// <summary>
		/// Gets or sets the state whether the region has been changed.
		/// </summary>
		/// <value><c>true</c> if the region has been changed; otherwise, <c>false</c>.</value>
		public bool IsModified
		{
			get
			{
				// True as soon as this object or any of its five settings objects reports a
				// change.
				if( this.m_IsModified )
				{
					return true;
				}

				if( this.AutoRepeatGroupSettings.IsModified )
				{
					return true;
				}

				if( this.AutoRepeatChannelSettings.IsModified )
				{
					return true;
				}

				if( this.AutoRepeatInjectionSettings.IsModified )
				{
					return true;
				}

				if( this.AutoRepeatComponentSettings.IsModified )
				{
					return true;
				}

				if( this.AutoRepeatPeakSettings.IsModified )
				{
					return true;
				}

				return false;
			}
			set
			{
				// The same value is pushed into all five settings objects, so assigning false
				// clears the whole set of flags at once.
				this.m_IsModified = value;
				this.AutoRepeatGroupSettings.IsModified = value;
				this.AutoRepeatChannelSettings.IsModified = value;
				this.AutoRepeatInjectionSettings.IsModified = value;
				this.AutoRepeatComponentSettings.IsModified = value;
				this.AutoRepeatPeakSettings.IsModified = value;
			}
		}

		/// <summary>
		/// (Re)renders the autorepeated area.
		/// </summary>
		/// <param name="renderMaxPages">If not null then rendering stops as soon as no more than the specified number
		/// of pages are rendered in an autorepeating area.</param>
		/// <returns><c>true</c> if the maximum number of pages was reached during rendering; otherwise <c>false</c></returns>
		public bool Render( int renderMaxPages )
		{
			return this.Renderer.Render( renderMaxPages );
		}

		/// <summary>
		/// (Re)renders the autorepeated area.
		/// </summary>
		public void Render()
		{
			// Passes 0 as the page limit and drops the renderer's result.
			this.Renderer.Render( 0 );
		}

		/// <summary>
		/// Clears the autorepeated areas.
		/// </summary>
		public void ClearAutorepeatedAreas()
		{
			this.Renderer.ClearAutorepeatedArea();
		}

		/// <summary>
		/// Clears the list of already repeated injections.
		/// </summary>
		public void ClearListOfAlreadyRepeatedInjections()
		{
			this.Renderer.ClearListOfAlreadyRepeatedInjections();
		}

		/// <summary>
		/// Determines whether the specified injection is already reported.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <returns>
		///   <c>true</c> if the specified injection is already reported; otherwise, <c>false</c>.
		/// </returns>
		public bool IsAlreadyReported( IInjection injection )
		{
			return this.Renderer.IsAlreadyReported( injection );
		}

		/// <summary>
		/// Gets the signature report formulas that were autorepeated. Report formulas will only be returned
		/// if <see cref="AutoRepeatArea"/> is not <c>null</c> and the auto repeating mode is not
		/// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.AutoRepeatType.DoNotRepeat"/>.
		/// </summary>
		public IEnumerable<SignatureReportFormulaInfo> AutorepeatedSignatureReportFormulas
		{
			get
			{
				return this.Renderer.AutorepeatedSignatureReportFormulas;
			}
		}

		/// <summary>
		/// Gets the autorepeated report time operator (ReportTimeOperator and ReportTimeDocSetup) report formulas. Report formulas will only be returned
		/// if <see cref="AutoRepeatArea"/> is not <c>null</c> and the auto repeating mode is not
		/// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.AutoRepeatType.DoNotRepeat"/>.
		/// </summary>
		public IEnumerable<ReportFormulaInfo> AutorepeatedReportTimeOperatorFormulas
		{
			get
			{
				return this.Renderer.AutorepeatedReportTimeOperatorFormulas;
			}
		}

		/// <summary>
		/// Updates the active injection, active channel and active peak in the data presentation context to
		/// match the context with the settings of an autorepeated area.
		/// </summary>
		/// <param name="clearAutorepeatArea">if set to <c>true</c> any rendered autorepeat area will be cleared; otherwise,
		/// the autorepeat area will be left unchanged.</param>
		public void UpdateDataPresentationContext( bool clearAutorepeatArea )
		{
			// Without a sheet or its environment there is no context to update, and the method
			// returns before any clearing.
			if (this.SheetDescription == null || this.SheetDescription.Environment == null)
			{
				return;
			}

			if( clearAutorepeatArea )
			{
				this.Renderer.ClearAutorepeatedArea();
			}

			// The clearing above still runs when auto-repeating is off; only the context update is
			// skipped.
			if( !this.IsAutoRepeatingEnabled )
			{
				return;
			}

			DataPresentationContextHelper dataPresentationContextHelper = new DataPresentationContextHelper( this.SheetDescription.Environment.Context );

			// Channels come first because the component and peak filters below use CurrentChannel,
			// which this step may just have changed. With CombineWithChannelRepeating set, the
			// channel is adjusted for any repeat type.
			if( this.AutoRepeatType == AutoRepeatType.RepeatChannels ||
				this.CombineWithChannelRepeating )
			{
				IList<IChannel> filteredChannels = this.AutoRepeatChannelSettings.GetFilteredChannels( dataPresentationContextHelper.CurrentSample );
				// The first filtered channel becomes current only when it differs from the current
				// one; an empty filter result leaves the context unchanged. Components and peaks
				// below follow the same rule.
				if( filteredChannels.Count > 0 &&
					!dataPresentationContextHelper.CurrentChannel.Equals( filteredChannels[0] ) )
				{
					dataPresentationContextHelper.CurrentChannel = filteredChannels[0];
				}
			}

			if( this.AutoRepeatType == AutoRepeatType.RepeatComponents )
			{
				IList<IComponent> filteredComponents = this.AutoRepeatComponentSettings.GetFilteredComponents( dataPresentationContextHelper.CurrentChannel );
				if( filteredComponents.Count > 0 &&
					dataPresentationContextHelper.CurrentComponent != filteredComponents[0] )
				{
					dataPresentationContextHelper.CurrentComponent = filteredComponents[0];
				}
			}

			if( this.AutoRepeatType == AutoRepeatType.RepeatPeaks )
			{
				IList<IPeak> filteredPeaks = this.AutoRepeatPeakSettings.GetFilteredPeaks( dataPresentationContextHelper.CurrentChannel );
				if( filteredPeaks.Count > 0 &&
					dataPresentationContextHelper.CurrentPeak != filteredPeaks[0] )
				{
					dataPresentationContextHelper.CurrentPeak = filteredPeaks[0];
				}
			}
		}
		#endregion interface IAutoRepeatAreaDescription

		#region - - -  ICm6Serializable  - - -

		public void ReadXml( XmlNode node )
		{
			// Between this reset and the check below only the settings objects' ReadXml calls run,
			// so any other type or combine flag seen there comes from them.
			this.m_AutoRepeatType.Value = AutoRepeatType.DoNotRepeat;
			this.m_CombineWithChannelRepeating = false;

			IList<CellRange> cellRanges = new List<CellRange>();
			// Each Areas/Area child holds one range as text; several are merged into one
			// multi-range CellRange, and none leaves the area null. The field is set directly, so
			// the rendered area is not cleared and nothing is flagged as modified.
			XmlNodeList xmlNodeList = node.SelectNodes( "Areas/Area" );
			foreach( XmlNode childNode in xmlNodeList )
			{
				cellRanges.Add( new CellRange( childNode.InnerText ) );
			}

			if( cellRanges.Count > 0 )
			{
				this.m_AutoRepeatArea = new CellRange( cellRanges );
			}
			else
			{
				this.m_AutoRepeatArea = null;
			}

			this.AutoRepeatChannelSettings.ReadXml( node );
			this.AutoRepeatInjectionSettings.ReadXml( node );
			this.AutoRepeatComponentSettings.ReadXml( node );
			this.AutoRepeatPeakSettings.ReadXml( node );

			// Folds no repeat type combined with channel repeating into plain channel repeating,
			// e.g. DoNotRepeat with true becomes RepeatChannels with false. ReadFrom applies the
			// same rule.
			if( this.AutoRepeatType == AutoRepeatType.DoNotRepeat && this.CombineWithChannelRepeating )
			{
				this.m_AutoRepeatType.Value = AutoRepeatType.RepeatChannels;
				this.m_CombineWithChannelRepeating = false;
			}

			// Each type reads its page break from its own attribute, which must exist; the text is
			// parsed as an invariant integer and any nonzero value means true, e.g. "1" gives true
			// and "0" false. Any other type leaves the field as it was.
			if( this.AutoRepeatType == AutoRepeatType.RepeatChannels )
			{
				this.m_InsertPageBreak = Convert.ToBoolean( Convert.ToInt32( node.Attributes[ "PageBreakChannelFlag" ].Value, CultureInfo.InvariantCulture ) );
			}
			else if( this.AutoRepeatType == AutoRepeatType.RepeatInjections )
			{
				this.m_InsertPageBreak = Convert.ToBoolean( Convert.ToInt32( node.Attributes[ "PageBreakSampleFlag" ].Value, CultureInfo.InvariantCulture ) );
			}
			else if( this.AutoRepeatType == AutoRepeatType.RepeatComponents )
			{
				this.m_InsertPageBreak = Convert.ToBoolean( Convert.ToInt32( node.Attributes[ "PageBreakPeakFlag" ].Value, CultureInfo.InvariantCulture ) );
			}

			// The XML carries no line count, so it is reset to zero.
			this.m_NumberOfLinesToInsert = 0;
		}

		public object Clone()
		{
			// The copy shares the sheet but gets its own settings objects and renderer, and starts
			// unmodified.
			return new AutoRepeatAreaDescription( this );
		}

		#endregion - - -  ICm6Serializable  - - -

		#region - - -  IChangeCommandTarget  - - -

		public void Execute( IChangeCommand command )
		{
			switch( command.CommandId )
			{
				case "AutorepeatAreaReleaseAutorepeatArea":
					{
						// Setting the property to null clears the rendered area and raises
						// PropertyChanged; the command then goes to the undo stack and both this
						// object and the sheet are flagged as modified before the status event
						// fires.
						this.AutoRepeatArea = null;
						this.AddCommandToUndoStack( command );
						this.IsModified = true;
						this.SheetDescription.IsModified = true;
						NotifyStatusChanged( "AutorepeatAreaSetupChanged" );
					}
					break;

				case "AutorepeatAreaShowAutorepeatArea":
					// Only selects the area in the grid; nothing is marked modified or recorded
					// for undo.
					this.SheetDescription.Renderer.CellRenderer.Selection = this.AutoRepeatArea;
					break;

				case "AutorepeatAreaDefineAutorepeatArea":
					// The command must be a CellRangeChangeCommand whose Value holds the whole new
					// description; Update copies all of it, area included.
					CellRangeChangeCommand<IAutoRepeatAreaDescription> setAutorepeatAreaCommand = command as CellRangeChangeCommand<IAutoRepeatAreaDescription>;
					this.Update( setAutorepeatAreaCommand.Value );
					this.SheetDescription.IsModified = true;
					this.IsModified = true;
					this.AddCommandToUndoStack( command );
					NotifyStatusChanged( "AutorepeatAreaSetupChanged" );
					break;

				case "AutorepeatAreaAutorepeatAreaSetup":
					CellRangeChangeCommand<IAutoRepeatAreaDescription> setupCommand = command as CellRangeChangeCommand<IAutoRepeatAreaDescription>;
					// Writes the current area into the command's value before copying, so Update
					// applies the other settings while the area stays as it is. This changes the
					// object the command holds.
					setupCommand.Value.AutoRepeatArea = this.AutoRepeatArea;
					this.Update( setupCommand.Value );
					this.IsModified = true;
					this.SheetDescription.IsModified = true;
					this.AddCommandToUndoStack( command );
					NotifyStatusChanged( "AutorepeatAreaSetupChanged" );
					break;

				// Grows each selected range until it fully covers every report table and graphical
				// object it only partly overlaps, clamped to the renderer's row and column limits.
				// QueryStatus with AutorepeatAreaIncludedReportTableOnlyPartially tests the same
				// partial-overlap condition.
				case "AutorepeatAreaExpandSelectionToIncludeReportTable":
                    {
						// For every report table or graphical object that intersects with the selection
						// extend the current selection to include the complete object.
						CellRange selection = this.SheetDescription.Renderer.CellRenderer.Selection;

                        // A multi-range selection is split into its sub-ranges; a single range
                        // becomes the only entry.
                        IList<CellRange> cellRanges;
						if( selection.NumberOfSubRanges > 0 )
						{
							cellRanges = new List<CellRange>( selection.SubRanges );
						}
						else
						{
							cellRanges = new List<CellRange>();
							cellRanges.Add( selection );
						}

					    bool extendedSelected = false;

						foreach( ISheetObject sheetObject in this.SheetDescription.SheetObjectCollection )
						{
							IReportTableObject reportTableObject = sheetObject as IReportTableObject;
							if( reportTableObject != null )
							{
								IEnumerator<CellRange> rangeEnumerator = cellRanges.GetEnumerator();
								while( rangeEnumerator.MoveNext() )
								{
									CellRange range = rangeEnumerator.Current;
									// No overlap, or an overlap equal to the table's whole range,
									// leaves nothing to extend.
									CellRange intersectedRange = reportTableObject.Range.Intersect( range );
									if( intersectedRange == null )
									{
										continue;
									}

									if( intersectedRange.Equals( reportTableObject.Range ) )
									{
										continue;
									}

									// The new range is the bounding box of the selected range and
									// the table; e.g. a range at columns 2–4, rows 5–8 and a table
									// at columns 3–6, rows 7–12 give columns 2–6, rows 5–12.
									int left = Math.Min( range.Left, reportTableObject.Range.Left );
									int top = Math.Min( range.Top, reportTableObject.Range.Top );
									int right = Math.Max( range.Right, reportTableObject.Range.Right );
									int bottom = Math.Max( range.Bottom, reportTableObject.Range.Bottom );

									// Clamps the bounding box to the renderer's minimum and
									// maximum rows and columns.
									if( top < this.SheetDescription.Renderer.CellRenderer.MinimumRow )
									{
										top = this.SheetDescription.Renderer.CellRenderer.MinimumRow;
									}

									if( left < this.SheetDescription.Renderer.CellRenderer.MinimumColumn )
									{
										left = this.SheetDescription.Renderer.CellRenderer.MinimumColumn;
									}
									if( right > this.SheetDescription.Renderer.CellRenderer.MaximumColumn )
									{
										right = this.SheetDescription.Renderer.CellRenderer.MaximumColumn;
									}
									if( bottom > this.SheetDescription.Renderer.CellRenderer.MaximumRow )
									{
										bottom = this.SheetDescription.Renderer.CellRenderer.MaximumRow;
									}

									// The list has changed, so the old enumerator cannot go on; a
									// new one restarts the scan, which also checks the grown range
									// against this table again and then finds it fully covered.
									cellRanges.Remove( range );
									cellRanges.Add( new CellRange( left, top, right, bottom ) );

									rangeEnumerator = cellRanges.GetEnumerator();
									extendedSelected = true;
								}
							}

							IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
							if( graphicalObject != null )
							{
								IEnumerator<CellRange> rangeEnumerator = cellRanges.GetEnumerator();
								// Local to one graphical object, so it holds at most that object;
								// once the object has caused one expansion, every further range is
								// skipped and the loop ends.
								IList<IGraphicalObject> adjustedGraphicalObjects = new List<IGraphicalObject>();
								while( rangeEnumerator.MoveNext() )
								{
									CellRange range = rangeEnumerator.Current;
									CellRange objectCellRange = graphicalObject.CellCoordinates.ConvertToCellRange();
									CellRange intersectedRange = objectCellRange.Intersect( range );
									if( adjustedGraphicalObjects.Contains( graphicalObject ) || intersectedRange == null ||
										intersectedRange.Equals( objectCellRange ) )
									{
										continue;
									}

									// Graphical coordinates are fractional cell positions and are
									// floored, e.g. a left edge of 2.7 counts as column 2.
									int left = Math.Min( range.Left, ( int )Math.Floor( graphicalObject.CellCoordinates.Left ) );
									int top = Math.Min( range.Top, ( int )Math.Floor( graphicalObject.CellCoordinates.Top ) );
									int right = Math.Max( range.Right, ( int )Math.Floor( graphicalObject.CellCoordinates.Right ) );
									int bottom = Math.Max( range.Bottom, ( int )Math.Floor( graphicalObject.CellCoordinates.Bottom ) );

									if( top < this.SheetDescription.Renderer.CellRenderer.MinimumRow )
									{
										top = this.SheetDescription.Renderer.CellRenderer.MinimumRow;
									}

									if( left < this.SheetDescription.Renderer.CellRenderer.MinimumColumn )
									{
										left = this.SheetDescription.Renderer.CellRenderer.MinimumColumn;
									}
									if( right > this.SheetDescription.Renderer.CellRenderer.MaximumColumn )
									{
										right = this.SheetDescription.Renderer.CellRenderer.MaximumColumn;
									}
									if( bottom > this.SheetDescription.Renderer.CellRenderer.MaximumRow )
									{
										bottom = this.SheetDescription.Renderer.CellRenderer.MaximumRow;
									}

									cellRanges.Remove( range );
									cellRanges.Add( new CellRange( left, top, right, bottom ) );

									rangeEnumerator = cellRanges.GetEnumerator();
									extendedSelected = true;
									adjustedGraphicalObjects.Add( graphicalObject );
								}
							}
						}

						// The selection is replaced only if some range grew, with all ranges
						// merged into one CellRange.
						if( extendedSelected )
						{
							this.SheetDescription.Renderer.CellRenderer.Selection = new CellRange( cellRanges );
						}
                    }
					break;
			}
		}

		public MayExecuteResult MayExecute( IChangeCommand command )
		{
			switch( command.CommandId )
			{
				case "AutorepeatAreaDefineAutorepeatArea":
					// Defining an area needs a selection. A CellRangeChangeCommand already carries
					// its value and is allowed as it is; any other command is refused when whole
					// columns or the whole sheet are selected.
					if( this.m_SheetDescription.Renderer.CellRenderer.Selection != null )
					{
						CellRangeChangeCommand<IAutoRepeatAreaDescription> command2 = command as CellRangeChangeCommand<IAutoRepeatAreaDescription>;
						if( command2 != null )
						{
							return MayExecuteResult.Yes;
						}

						CellRange selection = this.SheetDescription.Renderer.CellRenderer.Selection;
						if( this.m_SheetDescription.IsColumnSelected( selection ) || this.m_SheetDescription.IsWholeSheetSelected( selection ) )
						{
							return MayExecuteResult.No;
						}

						return MayExecuteResult.Yes;
					}
					return MayExecuteResult.No;

				// Release, show and setup all need an existing area.
				case "AutorepeatAreaReleaseAutorepeatArea":
					if( this.AutoRepeatArea != null )
					{
						return MayExecuteResult.Yes;
					}
					return MayExecuteResult.No;

				case "AutorepeatAreaShowAutorepeatArea":
					if( this.AutoRepeatArea != null )
					{
						return MayExecuteResult.Yes;
					}
					return MayExecuteResult.No;

				case "AutorepeatAreaAutorepeatAreaSetup":
					if( this.AutoRepeatArea != null )
					{
						return MayExecuteResult.Yes;
					}
					return MayExecuteResult.No;

				case "AutorepeatAreaExpandSelectionToIncludeReportTable":
					return MayExecuteResult.Yes;
			}
			// Ids this object does not handle give Unknown rather than No.
			return MayExecuteResult.Unknown;
		}

		public object QueryStatus( string statusId, object parameter )
		{
			switch( statusId )
			{
				case "AutorepeatAreaCurrentAutorepeatArea":
					// Hands out this instance itself, not a copy.
					return this;

				case "AutorepeatAreaIncludedReportTableOnlyPartially":
                    {
                        // True when any report table or graphical object overlaps the selection
                        // without lying fully inside it, the same test the expand command uses.
                        CellRange selection = this.SheetDescription.Renderer.CellRenderer.Selection;
                        foreach( ISheetObject sheetObject in this.SheetDescription.SheetObjectCollection )
                        {
                            IReportTableObject reportTableObject = sheetObject as IReportTableObject;
                            if( reportTableObject != null )
                            {
                                CellRange intersectedRange = reportTableObject.Range.Intersect( selection );
                                if( intersectedRange != null && !intersectedRange.Equals( reportTableObject.Range ) )
                                {
                                    return true;
                                }
                            }

							IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
							if( graphicalObject != null )
							{
								CellRange objectCellRange = graphicalObject.CellCoordinates.ConvertToCellRange();
								CellRange intersectedRange = objectCellRange.Intersect( selection );
								if( intersectedRange != null && !intersectedRange.Equals( objectCellRange ) )
								{
									return true;
								}
							}
                        }

                        return false;
                    }

				case "AutorepeatAreaSupportAutorepeating":
					{
						CellRange selection = this.SheetDescription.Renderer.CellRenderer.Selection;
						if( selection == null )
						{
							return false;
						}

						// The parameter must hold an AutorepeatType value; the unboxing cast
						// throws for anything else.
						AutorepeatType autorepeatType = ( AutorepeatType )parameter;

						// Every object touching the selection must support the type; one that does
						// not makes the answer false, and a sheet with no such object gives true.
						foreach( ISheetObject sheetObject in this.SheetDescription.SheetObjectCollection )
						{
							ICellObject cellObject = sheetObject as ICellObject;
							if( cellObject != null )
							{
								CellRange intersectedRange = cellObject.Range.Intersect( selection );
								if( intersectedRange != null && !sheetObject.SupportsAutorepeating( autorepeatType ) )
								{
									return false;
								}
							}

							IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
							if( graphicalObject != null )
							{
								CellRange objectCellRange = graphicalObject.CellCoordinates.ConvertToCellRange();
								CellRange intersectedRange = objectCellRange.Intersect( selection );
								if( intersectedRange != null && !sheetObject.SupportsAutorepeating( autorepeatType ) )
								{
									return false;
								}
							}
						}
						return true;
					}

				case "AutorepeatAreaExistsLinkByZoomArea":
					{
						CellRange selection = this.SheetDescription.Renderer.CellRenderer.Selection;
						if( selection == null )
						{
							return false;
						}

						// First collects all cell and graphical objects touching the selection,
						// then looks for one whose link target has an active chromatogram link
						// that follows the zoom area.
						IList<ISheetObject> objectsInSelection = new List<ISheetObject>();
						foreach( ISheetObject sheetObject in this.SheetDescription.SheetObjectCollection )
						{
							ICellObject cellObject = sheetObject as ICellObject;
							if( cellObject != null )
							{
								CellRange intersectedRange = cellObject.Range.Intersect( selection );
								if( intersectedRange != null )
								{
									objectsInSelection.Add( cellObject );
								}
							}

							IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
							if( graphicalObject != null )
							{
								CellRange objectCellRange = graphicalObject.CellCoordinates.ConvertToCellRange();
								CellRange intersectedRange = objectCellRange.Intersect( selection );
								if( intersectedRange != null )
								{
									objectsInSelection.Add( graphicalObject );
								}
							}
						}

						foreach( ISheetObject sheetObject in objectsInSelection )
						{
							if( sheetObject.LinkTargetObject != null )
							{
								ChromatogramLinkSettings chromatogramLinkSettings = sheetObject.LinkTargetObject.LinkSettingsCollection[ LinkSourceType.Chromatogram ] as ChromatogramLinkSettings;
								if( chromatogramLinkSettings != null && chromatogramLinkSettings.IsLinkingActivated &&
									 chromatogramLinkSettings.LinkByChromatogramZoomArea )
								{
									return true;
								}
							}
						}

						return false;
					}
			}

			// Unknown status ids give null.
			return null;
		}
		#endregion

		#region - - -  IStatusContainer  - - -

		/// <summary>
		/// Passes subscriptions on to the private m_StatusChanged event, which NotifyStatusChanged
		/// raises.
		/// </summary>
		public event EventHandler<StatusChangedEventArgs> StatusChanged
		{
			add
			{
				this.m_StatusChanged += value;
			}
			remove
			{
				this.m_StatusChanged -= value;
			}
		}
		#endregion - - -  IStatusContainer  - - -
		private event EventHandler<StatusChangedEventArgs> m_StatusChanged;

		#region - - -  ICmSerializable  - - -

		private static List<Type> s_KnownTypeList = null;

		/// <summary>
		/// Builds the list on the first call and returns the same cached list afterwards.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			if( s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<Type>();
				s_KnownTypeList.Add( typeof( CellRange ) );
				s_KnownTypeList.Add( typeof( AutoRepeatChannelSettings ) );
				s_KnownTypeList.Add( typeof( AutoRepeatInjectionSettings ) );
				s_KnownTypeList.Add( typeof( AutoRepeatComponentSettings ) );
			}

			return s_KnownTypeList;
		}

		/// <summary>
		/// Each value overwrites its field only when the read reports success; otherwise the field
		/// keeps its earlier value. Called with the top-level source or with one settings
		/// sub-source.
		/// </summary>
		private void ReadLineBreakProperties( ICmSerializationSource source )
		{
			if (source.ReadBoolean( "InsertPageBreak", out bool value, false ) )
			{
				this.m_InsertPageBreak = value;
			}
			if (source.ReadInteger( "NumberOfLinesToInsert", out int numElem, false ) )
			{
				this.m_NumberOfLinesToInsert = numElem;
			}
		}

		/// <summary>
		/// Loads this instance from the given source.
		/// </summary>
		/// <param name="source">The source.</param>
		public void ReadFrom( ICmSerializationSource source )
		{
			// Resets type and combine flag before reading, as ReadXml does.
			this.m_AutoRepeatType.Value = AutoRepeatType.DoNotRepeat;
			this.m_CombineWithChannelRepeating = false;

			// Prefers AutoRepeatAreas_New and falls back to AutoRepeatAreas; WriteTo writes both.
			// The fallback is an argument, so it is read before the newer entry is tried.
			this.m_AutoRepeatArea = source.TryReadKnownObject<CellRange>( "AutoRepeatAreas_New", source.ReadKnownObject<CellRange>( "AutoRepeatAreas", true ) );

			// Reads into the existing adapter and may replace it through the ref parameter.
			source.ReadObject< EnumSerializationAdapter< AutoRepeatType > >( "AutoRepeatType", this.m_AutoRepeatType, false, ref this.m_AutoRepeatType );

			// New settings objects replace those from the constructor before reading, which is why
			// their events are hooked again at the end of this method.
			this.m_AutoRepeatChannelSettings = new AutoRepeatChannelSettings( this );
			source.ReadObject( "AutoRepeatChannelSettings", this.m_AutoRepeatChannelSettings, true );
			this.m_AutoRepeatInjectionSettings = new AutoRepeatInjectionSettings( this );
			source.ReadObject( "AutoRepeatInjectionSettings", this.m_AutoRepeatInjectionSettings, true );
			this.m_AutoRepeatComponentSettings = new AutoRepeatComponentSettings( this );
			source.ReadObject( "AutoRepeatComponentSettings", this.m_AutoRepeatComponentSettings, true );
			this.m_AutoRepeatPeakSettings = new AutoRepeatPeakSettings( this );
			source.ReadObject( "AutoRepeatPeakSettings", this.m_AutoRepeatPeakSettings, false );
			this.m_AutoRepeatGroupSettings = new AutoRepeatGroupSettings();
			source.ReadObject( "AutoRepeatGroupSettings", this.m_AutoRepeatGroupSettings, false );

			// Same folding rule as in ReadXml.
			if( this.AutoRepeatType == AutoRepeatType.DoNotRepeat && this.CombineWithChannelRepeating )
			{
				this.m_AutoRepeatType.Value = AutoRepeatType.RepeatChannels;
				this.m_CombineWithChannelRepeating = false;
			}

			// The stored flag is read only when the folding and the settings reads have left it
			// false.
			if( !this.m_CombineWithChannelRepeating )
			{
				source.ReadBoolean( "CombineWithChannelRepeating", out this.m_CombineWithChannelRepeating, false );
			}

			// When InsertPageBreak exists at this level, both layout values are read from here,
			// where WriteTo stores them. Otherwise they come from the sub-source of the settings
			// matching the repeat type; RepeatChannels and UnknownEnumValue use the channel
			// settings, and any type not listed keeps the current values.
			if( source.ReadBoolean( "InsertPageBreak", out bool _, false ) )
			{
				this.ReadLineBreakProperties( source );
			}
			else
			{
				switch (this.AutoRepeatType)
				{
					case AutoRepeatType.RepeatChannels:
					case AutoRepeatType.UnknownEnumValue:
						var autoRepChannelSettings = source.SubSources.FirstOrDefault( s => s.Name == "AutoRepeatChannelSettings" );
						if (autoRepChannelSettings != null)
						{
							this.ReadLineBreakProperties( autoRepChannelSettings );
						}
						break;

					case AutoRepeatType.RepeatInjections:
						var autoRepInjectionSettings = source.SubSources.FirstOrDefault( s => s.Name == "AutoRepeatInjectionSettings" );
						if (autoRepInjectionSettings != null)
						{
							this.ReadLineBreakProperties( autoRepInjectionSettings );
						}
						break;

					case AutoRepeatType.RepeatComponents:
						var autoRepComponentSettings = source.SubSources.FirstOrDefault( s => s.Name == "AutoRepeatComponentSettings" );
						if (autoRepComponentSettings != null)
						{
							this.ReadLineBreakProperties( autoRepComponentSettings );
						}
						break;
				}

			}

			source.ReadBoolean( "AvoidSplitTables", out this.m_AvoidSplitTables, false );

			// Hooks the new settings objects; the replaced ones keep their handlers but this
			// object no longer refers to them.
			this.HookPropertyChangedEvents();
		}

		/// <summary>
		/// Builds the area in the older layout: each sub-range keeps left, top and bottom but
		/// reaches the renderer's maximum column, e.g. columns 2–5, rows 3–9 with a maximum column
		/// of 26 become columns 2–26, rows 3–9. Returns null without an area, sheet or renderer.
		/// </summary>
		private CellRange ConvertAutorepeatAreaToOldFormat()
		{
			if( this.AutoRepeatArea == null )
			{
				return null;
			}

			if( this.SheetDescription == null || this.SheetDescription.Renderer == null )
			{
				return null;
			}

			int releaseMaxColumn = this.SheetDescription.Renderer.CellRenderer.MaximumColumn;

			IList<CellRange> cellRanges = new List<CellRange>();
			foreach( CellRange cellRange in this.AutoRepeatArea.ConvertToList() )
			{
				cellRanges.Add( new CellRange( cellRange.Left, cellRange.Top, releaseMaxColumn, cellRange.Bottom ) );
			}

			return new CellRange( cellRanges );
		}

		/// <summary>
		/// Saves this instance to the given target.
		/// </summary>
		/// <param name="target">The target.</param>
		public void WriteTo( ICmSerializationTarget target )
		{
			// Writes the area twice, widened under the old key and exact under the new key, which
			// ReadFrom prefers.
			target.WriteObject( "AutoRepeatAreas", ConvertAutorepeatAreaToOldFormat() );
			target.WriteObject( "AutoRepeatAreas_New", this.m_AutoRepeatArea );
			target.WriteObject( "AutoRepeatType", this.m_AutoRepeatType );
			target.WriteBoolean( "CombineWithChannelRepeating", this.m_CombineWithChannelRepeating );
			target.WriteObject( "AutoRepeatChannelSettings", this.m_AutoRepeatChannelSettings );
			target.WriteObject( "AutoRepeatInjectionSettings", this.m_AutoRepeatInjectionSettings );
			target.WriteObject( "AutoRepeatComponentSettings", this.m_AutoRepeatComponentSettings );
			target.WriteObject( "AutoRepeatPeakSettings", this.m_AutoRepeatPeakSettings );
			target.WriteObject( "AutoRepeatGroupSettings", this.m_AutoRepeatGroupSettings );
			// Layout values go at the top level, where ReadFrom looks first.
			target.WriteBoolean( "InsertPageBreak", this.m_InsertPageBreak );
			target.WriteInteger( "NumberOfLinesToInsert", this.m_NumberOfLinesToInsert );
			target.WriteBoolean( "AvoidSplitTables", this.m_AvoidSplitTables );
		}
		#endregion - - -  ICmSerializable  - - -

		#region - - -  ICmFormattedSerializable  - - -

		/// <summary>
		/// Writes a readable description of this instance to the given target.
		/// </summary>
		/// <param name="target">The target.</param>
		public void WriteTo( ICmFormattedSerializationTarget target )
		{
			// A missing area is shown as an empty string.
			string autoRepeatAreaText = string.Empty;
			if( this.AutoRepeatArea != null )
			{
				autoRepeatAreaText = this.AutoRepeatArea.ToString();
			}
			target.WriteProperty( Properties.Resources.AutorepeatAreaDescription_AutorepeatAreas_DisplayName, autoRepeatAreaText );

			// The type's display text comes from its registered TypeConverter.
			TypeConverter autoRepeatTypeConverter = TypeDescriptor.GetConverter( typeof( AutoRepeatType ) );
			StringBuilder autoRepeatTypeText = new StringBuilder( autoRepeatTypeConverter.ConvertToString( this.AutoRepeatType ) );
			target.WriteProperty( Properties.Resources.AutoRepeatAreaDescription_AutoRepeatType, autoRepeatTypeText.ToString() );
			target.WriteYesNo( Properties.Resources.AutoRepeatAreaDescription_AlsoAutoRepeatChannels, this.CombineWithChannelRepeating );

			target.WriteObject( Properties.Resources.AutorepeatAreaDescription_AutorepeatChannelSettings_DisplayName, this.AutoRepeatChannelSettings as ICmFormattedSerializable );
			target.WriteObject( Properties.Resources.AutorepeatAreaDescription_AutorepeatInjectionSettings_DisplayName, this.AutoRepeatInjectionSettings as ICmFormattedSerializable );
			target.WriteObject( Properties.Resources.AutorepeatAreaDescription_AutorepeatComponentSettings_DisplayName, this.AutoRepeatComponentSettings as ICmFormattedSerializable );
			target.WriteObject( Properties.Resources.AutorepeatAreaDescription_AutorepeatPeakSettings_DisplayName, this.AutoRepeatPeakSettings as ICmFormattedSerializable );

			// Group settings are written as three separate properties rather than as one object.
			target.WriteYesNo( Properties.Resources.AutoRepeatGroupSettings_IsGroupingEnabled_DisplayName, this.AutoRepeatGroupSettings.IsGroupingEnabled );
			target.WriteProperty( Properties.Resources.AutoRepeatGroupSettings_GroupSize_DisplayName, Convert.ToString( this.AutoRepeatGroupSettings.GroupSize, CultureInfo.CurrentCulture ) );
			target.WriteProperty( Properties.Resources.AutoRepeatGroupSettings_SortFormula_DisplayName, this.AutoRepeatGroupSettings.SortFormula );

			target.WriteProperty( Properties.Resources.AutoRepeatAreaDescription_NumberOfLinesToInsert, this.NumberOfLinesToInsert.ToString( CultureInfo.CurrentCulture ) );
			target.WriteYesNo( Properties.Resources.AutoRepeatAreaDescription_InsertPageBreak, this.InsertPageBreak );
			target.WriteYesNo( Properties.Resources.AutoRepeatAreaDescription_AvoidSplitTables, this.AvoidSplitTables );
		}
		#endregion - - -  ICmFormattedSerializable  - - -

		private void Update( IAutoRepeatAreaDescription autoRepeatAreaDescription )
		{
			// Copies through the property setters, so each changed value flags modification and
			// raises PropertyChanged, a new area clears the rendered one, and a negative line
			// count in the source throws.
			this.AutoRepeatArea = autoRepeatAreaDescription.AutoRepeatArea;
			this.AutoRepeatType = autoRepeatAreaDescription.AutoRepeatType;
			this.CombineWithChannelRepeating = autoRepeatAreaDescription.CombineWithChannelRepeating;

			// The settings objects copy their own contents; the instances here stay in place and
			// keep their event handlers.
			this.m_AutoRepeatChannelSettings.Update( autoRepeatAreaDescription.AutoRepeatChannelSettings );
			this.m_AutoRepeatInjectionSettings.Update( autoRepeatAreaDescription.AutoRepeatInjectionSettings );
			this.m_AutoRepeatComponentSettings.Update( autoRepeatAreaDescription.AutoRepeatComponentSettings );
			this.m_AutoRepeatPeakSettings.Update( autoRepeatAreaDescription.AutoRepeatPeakSettings );
			this.m_AutoRepeatGroupSettings.Update( autoRepeatAreaDescription.AutoRepeatGroupSettings );

			this.InsertPageBreak = autoRepeatAreaDescription.InsertPageBreak;
			this.NumberOfLinesToInsert = autoRepeatAreaDescription.NumberOfLinesToInsert;
			this.AvoidSplitTables = autoRepeatAreaDescription.AvoidSplitTables;
		}

		private void HookPropertyChangedEvents()
		{
			this.m_AutoRepeatChannelSettings.PropertyChanged += this.OnPropertyChanged;
			this.m_AutoRepeatInjectionSettings.PropertyChanged += this.OnPropertyChanged;
			this.m_AutoRepeatComponentSettings.PropertyChanged += this.OnPropertyChanged;
			this.m_AutoRepeatPeakSettings.PropertyChanged += this.OnPropertyChanged;
			this.m_AutoRepeatGroupSettings.PropertyChanged += this.OnPropertyChanged;
		}

		internal void OnRowColumnsChanged( SheetChangedEventArgs e, IReportTableObject senderReportTable )
		{
			// Sheet row and column changes reach the renderer only while auto-repeating is
			// enabled.
			if( !this.IsAutoRepeatingEnabled )
			{
				return;
			}

			this.Renderer.OnRowColumnsChanged( e, senderReportTable );
		}

		/// <summary>
		/// Notifies the status changed.
		/// </summary>
		/// <param name="statusId">The status id.</param>
		private void NotifyStatusChanged( string statusId )
		{
			// Does nothing when no one has subscribed.
			if( this.m_StatusChanged != null )
			{
				this.m_StatusChanged( this, new StatusChangedEventArgs( statusId ) );
			}
		}

		/// <summary>
		/// Sets the auto repeat type.
		/// </summary>
		/// <param name="autoRepeatType">Type of the auto repeat.</param>
		internal void SetAutoRepeatType( AutoRepeatType autoRepeatType )
		{
			// Writes the field directly, without flagging modification or raising PropertyChanged
			// as the public setter does.
			this.m_AutoRepeatType.Value = autoRepeatType;
		}

		/// <summary>
		///  Sets whether channels are still repeated for channel autorepeating type.
		/// </summary>
		/// <param name="value">The value.</param>
		internal void SetCombineWithChannelRepeating( bool value )
		{
			// Like SetAutoRepeatType, bypasses the modification flag and PropertyChanged.
			this.m_CombineWithChannelRepeating = value;
		}

		private void AddCommandToUndoStack( IChangeCommand command )
		{
			// Commands are not recorded when the parent is a ReportDefinition with undo recording
			// turned off; any other parent, or none, records them with the parent's undo target,
			// which is null without a parent.
			ReportDefinition report = this.SheetDescription.Parent as ReportDefinition;
			if( report != null && !report.AddCommandsToUndoStack )
			{
				return;
			}

			// Store changes for undo/redo
			this.SheetDescription.Environment.UndoRedo.AddCommand( command, this.UndoRedoChangeCommandTarget );
		}

		private AutoRepeatAreaRenderer Renderer
		{
			get
			{
				// Created on first use with this instance and kept; the field is never serialized.
				if( this.m_Renderer == null )
				{
					this.m_Renderer = new AutoRepeatAreaRenderer( this );
				}
				return this.m_Renderer;
			}
		}

		private IChangeCommandTarget UndoRedoChangeCommandTarget
		{
			get
			{
				if( this.SheetDescription.Parent == null )
				{
					return null;
				}
				return this.SheetDescription.Parent.UndoRedoChangeCommandTarget;
			}
		}

		#region - - -  INotifyPropertyChanged  - - -

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Re-raises a settings object's change with this object as sender but the settings' own
		/// event args, so subscribers see the settings' property name.
		/// </summary>
		private void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if( this.PropertyChanged != null )
			{
				this.PropertyChanged( this, e );
			}
		}

		/// <summary>
		/// Used by this object's own setters, with the name of the property that changed.
		/// </summary>
		protected void NotifyPropertyChanged( string propertyName )
		{
			if( this.PropertyChanged != null )
			{
				this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
		#endregion - - -  INotifyPropertyChanged  - - -
	}
}
