/*
 * Runs a change command on each applicable target of a multi-selection inside one undo/redo scope;
 * MayExecute disables a fixed set of chart and series commands whenever there is more than one
 * target.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    public class ReportMultiChangeCommandTargetLink : MultiChangeCommandTargetLink
    {
        private readonly IDataPresentationEnvironment m_Environment;

        public ReportMultiChangeCommandTargetLink(IDataPresentationEnvironment environment)
        {
            m_Environment = environment;
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            // With two or more targets, the listed chart and series command ids return
            // ShowDisabled instead of reaching the base check.
            if (CommandTargetCount > 1)
            {
                //execute some commands which could cause problems on a multiselection only once
                if (command.CommandId == "ChartType_ChangeChartType" ||
                    command.CommandId == "Data_AddChartSerie" ||
                    command.CommandId == "Data_ChangeChartVariable" ||
                    command.CommandId == "Data_ChangeSerieChartType" ||
                    command.CommandId == "Data_MoveDownChartSerie" ||
                    command.CommandId == "Data_MoveUpChartSerie" ||
                    command.CommandId == "Data_RemoveChartSerie"
                    )
                    return MayExecuteResult.ShowDisabled;
            }

            return base.MayExecute(command);
        }

        public override void Execute(IChangeCommand command)
        {
            if (CommandTargetCount < 1) return;
            
            var applicableTargets = new List<IChangeCommandTarget>();

            // All targets are checked before any is changed: a single ShowDisabled result aborts
            // the whole command, and targets with results other than OK are skipped.
            foreach (var target in CommandTargets)
            {
                var mayExecute = target.MayExecute(command);
                if (mayExecute == MayExecuteResult.ShowDisabled) return;
                if (mayExecute == MayExecuteResult.OK) applicableTargets.Add(target);

            }

            if (applicableTargets.Count < 1) return;

            // The applicable targets execute inside one scope opened on the environment's
            // undo/redo service with the command's descriptions, and the scope is disposed after
            // the last one.
            using (var scope = new UndoRedoCommandScope(m_Environment.UndoRedo, command.Description, command.UndoDescription))
            {
                foreach (var target in applicableTargets)
                {
                    target.Execute(command);
                }
            }
            
        }
    }
}
