/*
 * Parses and writes the arguments of a formula that selects a peak group by name, by number or by
 * group name. The first argument picks the mode, and the mode decides which single value is read
 * next. ToArgumentStrings mirrors Parse: it emits the mode as a quoted choice followed by that one
 * value. Properties that belong to the modes not chosen are neither read nor reset, so they keep
 * whatever they held before.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
	internal class SelectPeakGroupParameters : IParameterContainer
	{
		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			[Choice(ModeByName, "CHOICE_SELECT_PEAK_GROUP_MODE_BY_NAME", typeof(ProcessingMethodVariableResources))]
			ByName = 0,

			[Choice(ModeByNumber, "CHOICE_SELECT_PEAK_GROUP_MODE_BY_NUMBER", typeof(ProcessingMethodVariableResources))]
			ByNumber = 1,

			[Choice(ModeByGroup, "CHOICE_SELECT_PEAK_GROUP_MODE_BY_GROUP", typeof(ProcessingMethodVariableResources))]
			ByGroup = 2,
		}

		/// <summary>
		/// These are the formula keywords used as the Choice identifiers of ModeEnum, so a formula
		/// names the mode with these texts.
		/// </summary>
		public const string ModeByName = "by name";
		public const string ModeByNumber = "by number";
		public const string ModeByGroup = "by group";

		/// <summary>
		/// These defaults match the fallbacks in Parse: mode ByNumber with number 1, and empty
		/// names.
		/// </summary>
		public SelectPeakGroupParameters()
		{
			Mode = ModeEnum.ByNumber;
			Number = 1;
			GroupName = string.Empty;
			Name = string.Empty;
		}

		public ModeEnum Mode
		{
			get;
			set;
		}

		public int Number
		{
			get;
			set;
		}

		public string GroupName
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public ParameterParseResult Parse( string[] arguments, IParserLocalization localization )
		{
			var parser = new ArgumentParser( this, arguments, localization );
			Mode = parser.ReadEnum<ModeEnum>( "Mode", ModeEnum.ByNumber );
			switch( Mode )
			{
				case ModeEnum.ByName:
					Name = parser.ReadString( "Name", "" );
					break;
				case ModeEnum.ByGroup:
					GroupName = parser.ReadString( "GroupName", "" );
					break;
				case ModeEnum.ByNumber:
					Number = parser.ReadInteger( "Number", 1 );
					break;
				// This covers a Mode value outside the three named members, which an enum variable
				// can still hold.
				default:
					parser.FailWithUnkownValue( Mode );
					break;
			}

			return parser.Result;
		}

		public string[] ToArgumentStrings( IParserLocalization localization )
		{
			IList<string> allStrings = new List<string>();
			allStrings.Add( ChoiceHelper.ToQuotedFormulaString( Mode ) );
			switch( Mode )
			{
				case ModeEnum.ByName:
					allStrings.Add( StringHelper.Quote( Name ) );
					break;
				case ModeEnum.ByGroup:
					allStrings.Add( StringHelper.Quote( GroupName ) );
					break;
				case ModeEnum.ByNumber:
					// Example: mode ByNumber with Number 3 gives the quoted keyword "by number"
					// followed by 3, formatted with the localization's number format.
					allStrings.Add( Number.ToString( localization.NumberFormat ) );
					break;
			}
			return allStrings.ToArray();
		}

		public string GetHeaderFormula( VariableCall call )
		{
			return call.DefaultHeader;
		}

		public string GetUnitFormula( VariableCall call )
		{
			return call.DefaultUnit;
		}
	}
}
