using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
    /// <summary>
    /// Rebuilds the model behind one chromatogram on demand and records failures in the model
    /// instead of throwing to callers.
    /// </summary>
    internal class ChromatogramUpdater
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(ChromatogramUpdater));

        public ChromatogramUpdater(IUpdatableChromatogram chromatogram)
            : this(chromatogram, CreateChromatogramModelBuilder)
        { }

        /// <summary>
        /// The builder selector is injectable; the public constructor uses
        /// CreateChromatogramModelBuilder.
        /// </summary>
        internal ChromatogramUpdater(IUpdatableChromatogram chromatogram, Func<ChromatogramModel, IChromatogramModelBuilder> selectBuilder)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");
            if (selectBuilder == null)
                throw new ArgumentNullException("selectBuilder");

            this.Chromatogram = chromatogram;
            this.SelectBuilder = selectBuilder;
        }

        public IUpdatableChromatogram Chromatogram { get; private set; }
        public ChromatogramModel Model { get { return Chromatogram.Model; } }
        private Func<ChromatogramModel, IChromatogramModelBuilder> SelectBuilder { get; set; }

        internal void UpdateThisModelOnly()
        {
            // This version of UpdateModel is to be called when the peak list becomes invalid in 
            // the model of THIS updater, but no processing method is available. Dependent chromatograms must not be touched.
            // This construct has been introduced for switching the threshold type. The switcher handles the dependent chromatograms itself.
            UpdateModelImplementation(
                (m, b) =>
                {
                    b.RebuildOnly(m);
                }
            );
        }

        internal void UpdateModel()
        {
            UpdateModelImplementation(
                (m, b) =>
                {
                    b.Rebuild(m);
                }
            );
        }

        private void UpdateSignalReader()
        {
            UpdateModelImplementation(
                (m, b) =>
                {
                    b.RebuildSignalReader(m);
                }
            );
        }

        /// <summary>
        /// Runs one build step inside an initialization scope. Any exception is logged, stored in
        /// model.Error and the computed data cleared, so readers see an empty but valid model
        /// rather than a throw.
        /// </summary>
        private void UpdateModelImplementation(Action<ChromatogramModel, IChromatogramModelBuilder> buildAction)
        {
            var model = this.Model;

            // Pins the chromatogram data in the evaluation cache before building so it cannot be
            // unloaded while the build runs.
            TryDisableUnloadFromItemCache(model);

            using (var loading = new InitializationScope(this.Chromatogram))
            {
                try
                {
                    // A persistent error is not retried; marking the model valid stops
                    // AssureValidPeakList from calling UpdateModel again on every access.
                    if (model.HasPersistentError)
                    {
                        model.IsValid = true;
                        return;
                    }

                    var builder = SelectBuilder(model);
                    if (!builder.ValidateModel(model))
                        return;

                    // A stale error from an earlier attempt is cleared together with its data, so
                    // a successful build starts from an empty model.
                    if (model.Error != null)
                    {
                        model.ClearComputedData();
                        model.Error = null;
                    }

                    if (builder.IsEvaluated(model))
                    {
                        buildAction(model, builder);
                    }
                    else
                    {
                        builder.RebuildNotEvaluated(model);
                    }
                }
                catch (Exception exception)
                {
                    s_Log.Error("chromatogram update failed", exception);

                    model.Error = exception;
                    model.ClearComputedData();

                    // Marked valid even on failure so the failed update is not repeated on every
                    // access.
                    model.IsValid = true;
                }
                finally
                {
                    // A model left with an error must not be written to the chromatogram cache.
                    if (model.Error != null)
                        ChromatogramCacheManager.UnregisterCacheWrite(model.Chromatogram as ICacheableChromatogram);
                }
            }
        }

        private static IChromatogramModelBuilder CreateChromatogramModelBuilder(ChromatogramModel model)
        {
            if (model.UsesImportedResults)
                return CreateImportedChromatogramModelBuilder(model);

            return ChromatogramModelBuilder.CreateInstance(model);
        }

        internal static ImportedChromatogramModelBuilder CreateImportedChromatogramModelBuilder(ChromatogramModel model)
        {
            var provider = GetComponentAssignmentProvider(model);
            return new ImportedChromatogramModelBuilder(provider);
        }

        private static IComponentAssignmentCreator GetComponentAssignmentProvider(ChromatogramModel model)
        {
            string importType = model.ImportType;
            // Results imported with this exact ImportType string get their own component
            // assignment creator; every other import type matches components by name.
            if (importType == "Chromeleon 6")
                return new Chromeleon6ComponentAssignmentCreator(model);

            return new ComponentAssignmentCreatorByName(model);
        }

        internal static void TryDisableUnloadFromItemCache(ChromatogramModel model)
        {
            // Sometimes full peak counting does not work, because the chro data is unloaded from the cache. One example is the processing task in combination with a RT limit
            // It runs the evaluation very often, because:
            // - A writable procmeth is saved with absolutely identical contents. Evaluatable objects are notified falsely
            // - After each of these processings, the evaluation cache is reset, which restores the first behavior.
            // To solve the problem, we disable the unloading.
            // Performance is not compromised, because this case results only in more updates of the chromatogram. This would happen anyway.
            Mivotor.Common.Utilities.Memoization.EvaluationCache.Get<object>(model, () =>
              {
                  // dummy call to cache the chromatogram data.
                  // GC.KeepAlive is not enough, someone else might access the data from cache and the correct cleanup method would not be suppressed.
                  return null;
              });
        }

        /// <summary>
        /// Only the native builder can build from cache, so imported results always return false
        /// here.
        /// </summary>
        internal bool BuildFromCacheOnly()
        {
            var model = this.Model;
            var builder = this.SelectBuilder(model) as ChromatogramModelBuilder;
            return builder != null && builder.BuildFromCacheOnly(model);
        }

        public void AssureValidPeakList()
        {
            var model = this.Model;
            TryDisableUnloadFromItemCache(model);
            var state = this.Chromatogram.State;
            // Rebuilds only when the state's matching validity flag is false: the peak list while
            // Updating, the whole model while Initial. In other states the model is returned as
            // is.
            if ((state == ChromatogramState.Updating && !model.PeakListIsValid) || (state == ChromatogramState.Initialized && !model.IsValid))
                UpdateModel();
        }

        public IPeakList GetPeaks()
        {
            AssureValidPeakList();
            // Without a processing method or after an error, an empty list is returned instead of
            // partial model data.
            return AllowAccessToModelElements ? Model.Peaks : PeakListHelper.EmptyPeakList;
        }

        public IBaselineList GetBaselines()
        {
            AssureValidPeakList();
            return AllowAccessToModelElements ? Model.Baselines : BaselineListHelper.EmptyBaselineList;
        }

        public IManualComponentAssignmentList GetManualComponentAssignments()
        {
            var model = Model;
            // Only the delay time is checked here, while GetSignalReader also checks the blank run
            // injection time.
            if (!model.DelayTimeIsValid)
                UpdateSignalReader();

            return AllowAccessToModelElements ? model.ManualComponentAssignments : ManualComponentAssignmentList.Empty;
        }

        public Exception GetError()
        {
            AssureValidPeakList();
            return Model.Error;
        }

        /// <summary>
        /// The getter and accessors above do not rebuild first; a stale model can still pass this
        /// check.
        /// </summary>
        public bool AllowAccessToModelElements
        {
            get { return Model.ProcessingMethod != null && Model.Error == null; }
        }

        public ISignalReader GetSignalReader()
        {
            var model = Model;

            if (!model.DelayTimeIsValid || !model.BlankRunInjectionTimeIsValid)
                UpdateSignalReader();

            return model.SignalReader;
        }
    }
}
