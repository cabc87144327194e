using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Brimerel.ImportFramework.BaseImportFramework
{
    /// <summary>The description of an imported value, as an importer gives it.</summary>
    public class AdditionalValueMetaData : IAdditionalValueMetaData
    {
        public ImportCategory Category { get; set; }
        public string FormulaId { get; set; }
        public string VariableName { get; set; }
        public string VariableHeader { get; set; }
        public string Unit { get; set; }
        public string Format { get; set; }
        public DataType DataType { get; set; }
        public string CmFormulaId { get; set; }
        public string[] CmArguments { get; set; }
        public string ParamQualTypeName { get; set; }
        public string EditorQualTypeName { get; set; }
        public int MinParamCount { get; set; }
        public int MaxParamCount { get; set; }
    }

    /// <summary>How importers describe their values (067's workbook import).</summary>
    public static class AdditionalValueMetaDataExtensions
    {
        /// <summary>A value that stands for no variable of the data system and takes no parameters.</summary>
        public static void Add(this IAdditionalValueMetaDataCollection collection, ImportCategory category, string formulaId,
            string variableName, string variableHeader, string unit, string format, DataType dataType)
        {
            collection.Add(category, formulaId, variableName, variableHeader, unit, format, dataType, null, null, null, null, 0, 0);
        }

        /// <summary>A value that stands for the data system's variable <paramref name="cmFormulaId"/> called with <paramref name="cmArguments"/>.</summary>
        public static void Add(this IAdditionalValueMetaDataCollection collection, ImportCategory category, string formulaId,
            string variableName, string variableHeader, string unit, string format, DataType dataType,
            string cmFormulaId, IEnumerable<string> cmArguments)
        {
            collection.Add(category, formulaId, variableName, variableHeader, unit, format, dataType, cmFormulaId, cmArguments, null, null, 0, 0);
        }

        /// <summary>A value whose variable takes the parameters of <paramref name="parameterType"/> (edited by <paramref name="editorType"/>).</summary>
        public static void Add(this IAdditionalValueMetaDataCollection collection, ImportCategory category, string formulaId,
            string variableName, string variableHeader, string unit, string format, DataType dataType,
            Type parameterType, Type editorType, int minParamCount, int maxParamCount)
        {
            collection.Add(category, formulaId, variableName, variableHeader, unit, format, dataType, null, null, parameterType, editorType, minParamCount, maxParamCount);
        }

        public static void Add(this IAdditionalValueMetaDataCollection collection, ImportCategory category, string formulaId,
            string variableName, string variableHeader, string unit, string format, DataType dataType,
            string cmFormulaId, IEnumerable<string> cmArguments, Type parameterType, Type editorType, int minParamCount, int maxParamCount)
        {
            collection.Add(new AdditionalValueMetaData
            {
                Category = category,
                FormulaId = formulaId,
                VariableName = variableName,
                VariableHeader = variableHeader,
                Unit = unit,
                Format = format,
                DataType = dataType,
                CmFormulaId = cmFormulaId,
                CmArguments = cmArguments == null ? null : cmArguments.ToArray(),
                ParamQualTypeName = parameterType == null ? null : parameterType.AssemblyQualifiedName,
                EditorQualTypeName = editorType == null ? null : editorType.AssemblyQualifiedName,
                MinParamCount = minParamCount,
                MaxParamCount = maxParamCount,
            });
        }

        /// <summary>The arguments of a data system variable a value stands for.</summary>
        public static string[] CreateArgs(this IAdditionalValueMetaDataCollection collection, IEnumerable<string> arguments)
        {
            return arguments.ToArray();
        }
    }

    public static class NumericConstants
    {
        /// <summary>The format of a value shown as it is.</summary>
        public const string GeneralFormat = "General";
    }
}
