using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for describing, how an external program shall be called as part of batch processing.
    /// </summary>
    public interface IExternalProgramParameters
        : ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets external program.
        /// </summary>
        string Program { get; set; }

        /// <summary>
        /// Gets or sets the parameters of the call to the extenal program.
        /// </summary>
        string Arguments { get; set; }

        /// <summary>
        /// Gets or sets value which describes, how long Chromeleon shall wait for
        /// the termination of the external program call.
        /// </summary>
        ExternalProgramWaitMode WaitMode { get; set; }

        /// <summary>
        /// Gets the time in seconds, the external program call shall wait
        /// </summary>
        /// <value>The time in seconds.</value>
        INumericValue WaitTime { get; }

        /// <summary>
        /// Gets collection of setups which can call an external program.
        /// </summary>
        /// <value>The setup collection.</value>
        ISetupCollection<ISetup> SetupCollection { get; }

        /// <summary>
        /// Gets the setup which governs calls of an external program in offline
        /// bach processing.
        /// </summary>
        /// <value>The offline batch setup.</value>
        ISetup OfflineBatchSetup { get; }

        /// <summary>
        /// Gets setup which governs calls of an external program in online batch processing.
        /// </summary>
        /// <value>The online batch setup.</value>
        ISetup OnlineBatchSetup { get; }

        /// <summary>
        /// Determines whether an external program shall be executed for a specific injection.
        /// </summary>
        /// <returns>true if the condition for the external program call is fullfilled, otherwise false</returns>
        /// <param name="mode">Current batch processing mode. May be OfflineBatch or OnlineBatch</param>
        /// <param name="injection">Current processed injection</param>
        bool CanExecuteProgram(BatchMode mode, IInjection injection);

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        /// <value><c>true</c> if this instance is modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Updates those entries with values provided by another instance.
        /// </summary>
        /// <param name="externalProgramParameters">The external program parameters.</param>
        void Update(IExternalProgramParameters externalProgramParameters);

        /// <summary>
        /// Resolves all fields of the <see cref="IExternalProgramParameters.Arguments"/> formula.
        /// </summary>
        /// <param name="reportContext">Report context which is used to evaluate the report formula</param>
        /// <returns> Returns the resolved string. if it is something different than empty, the command line tool will be called with this options. </returns>
        string InterpretArguments(IReportObject reportContext);

        /// <summary>
        /// Resolves all fields of the <see cref="IExternalProgramParameters.Arguments"/> formula.
        /// </summary>
        /// <param name="injection">Current processed injection</param>
        /// <param name="peak">Current processed peak</param>
        /// <param name="channel">Current processed channel</param>
        /// <returns> Returns the resolved string. if it is something different than empty, the command line tool will be called with this options. </returns>
        string InterpretArguments(IInjection injection, IPeak peak, string channel);

        /// <summary>
        /// Gets the export settings the external program parameters belong to.
        /// </summary>
        /// <value>The export settings.</value>
        IExportSettings ExportSettings { get; }
    }
}
