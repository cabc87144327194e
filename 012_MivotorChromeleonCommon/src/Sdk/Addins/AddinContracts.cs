using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Addins
{
    /// <summary>
    /// An add-in command found at an extension path, with the command object it creates.
    /// </summary>
    public interface ICommandInfo<out T>
    {
        T Instance { get; }

        bool IsEnabled();

        bool IsEnabled(out string message);
    }

    /// <summary>
    /// A command an add-in adds to a menu.
    /// </summary>
    public interface IMenuCommand
    {
        /// <summary>Runs the command on the data items the user selected.</summary>
        void Execute(IEnumerable<System.Uri> selection);

        /// <summary>The context of the view whose menu shows the command (refreshes it after a change).</summary>
        ICommandContext CommandContext { get; set; }
    }

    /// <summary>
    /// An add-in command shown in a menu.
    /// </summary>
    public interface IMenuCommandInfo : ICommandInfo<IMenuCommand>
    {
        /// <summary>The menu item's text.</summary>
        string Name { get; }

        /// <summary>The menu item's tool tip.</summary>
        string Description { get; }

        /// <summary>The menu item's image (null: none).</summary>
        System.Drawing.Image Image { get; }

        /// <summary>Hands the command the context of the view whose menu shows it.</summary>
        void AssignCommandContext(ICommandContext context);
    }

    /// <summary>
    /// Finds the commands that installed add-ins contribute to the program.
    /// </summary>
    public interface IThirdPartyManager
    {
        IEnumerable<IMenuCommandInfo> GetDataBrowserContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetInjectionListContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetConsoleToolsCommands();

        IEnumerable<IMenuCommandInfo> GetConsoleDataContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetConsoleInstrumentsContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetConsoleProcedureContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioToolsCommands();

        IEnumerable<IMenuCommandInfo> GetStudioDataProcessingContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioReportDesignerContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioSpectralLibraryContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioElectronicReportContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioInstrumentMethodContextMenuCommands();

        IEnumerable<IMenuCommandInfo> GetStudioInjectionListContextMenuCommands();

        IEnumerable<ICommandInfo<Instruments.IReadyCheckCommand>> GetReadyCheckCommands();

        IEnumerable<ICommandInfo<Sequence.ISequenceReadyCommand>> GetSequenceReadyCommands();

        IEnumerable<ICommandInfo<Workflow.IWorkflowStartCommand>> GetWorkflowStartCommands();

        IEnumerable<ICommandInfo<Workflow.IWorkflowEndCommand>> GetWorkflowEndCommands();
    }
}

namespace Brimerel.Chromeleon.Sdk.Addins.Instruments
{
    /// <summary>
    /// An add-in check run by the instrument ready check.
    /// </summary>
    public interface IReadyCheckCommand
    {
    }
}

namespace Brimerel.Chromeleon.Sdk.Addins.Sequence
{
    /// <summary>
    /// An add-in check run before a sequence is started.
    /// </summary>
    public interface ISequenceReadyCommand
    {
    }
}

namespace Brimerel.Chromeleon.Sdk.Addins.Workflow
{
    /// <summary>
    /// An add-in step run when an eWorkflow wizard starts.
    /// </summary>
    public interface IWorkflowStartCommand
    {
    }

    /// <summary>
    /// An add-in step run when an eWorkflow wizard ends.
    /// </summary>
    public interface IWorkflowEndCommand
    {
    }
}
