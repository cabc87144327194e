#region Using directives

using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Enabled and checked state of a Link button; both are false unless GetLinkButtonStatus sets
    /// them.
    /// </summary>
    internal class LinkButtonStatus
    {
        public LinkButtonStatus(bool isEnabled, bool isChecked)
        {
            this.IsEnabled = isEnabled;
            this.IsChecked = isChecked;
        }

        public bool IsEnabled { get; set; }

        public bool IsChecked { get; set; }
    }

    public class LinkSettingsControlsHelper
    {
        #region Class Methods (Controller)
        /// <summary>
        ///     Determines the status of the link button for the currently selected pane.
        /// </summary>
        /// <param name="linkSourceType">The type of link source which provides the data for a pane.</param>
        /// <param name="commandTarget"></param>
        internal static LinkButtonStatus GetLinkButtonStatus(LinkSourceType linkSourceType, IChangeCommandTarget commandTarget)
        {
            // Defaults to disabled and unchecked, so every failed lookup below leaves the button
            // off.
            LinkButtonStatus linkButtonStatus = new LinkButtonStatus(false, false);

            // read the link settings to decide whether the Link button should be enabled or not
            // and whether it is checked
            ILinkSettings linkSettings = (ILinkSettings) commandTarget.QueryStatusObject
                                                             <ILinkSettings>("LinkSettings", linkSourceType);

            if (linkSettings != null)
            {
                IDataPresentationEnvironment environment =
                    commandTarget.QueryStatus("Environment") as IDataPresentationEnvironment;

                if (environment != null && environment.ActiveLinkSourceContainer != null)
                {
                    // check whether there is a suitable link source	for the current link settings
                    var linkSources = environment.ActiveLinkSourceContainer.GetLinkSources(false);

                    if (linkSources != null)
                    {
                        // Only sources of the requested type count; this check passes silently
                        // (GetLinkSources(false)) without showing any dialog.
                        var linkSourcesOfType = linkSources.Where(link => link.LinkSourceType == linkSourceType);
                        if (linkSourcesOfType.Any())
                        {
                            // Enabled when nothing is linked yet or when the linked id still names
                            // an available source; a link to a vanished source disables the
                            // button.
                            if ((string.IsNullOrEmpty(linkSettings.LinkedSourceId)) ||
                                (linkSourcesOfType.FirstOrDefault(
                                 link => link.Id == linkSettings.LinkedSourceId) != null))
                            {
                                // the current link settings are empty or refer to an available link source
                                if (commandTarget.MayExecute(LinkSettingsCommands.CreateChangeLinkSourceCommand(linkSourceType,
                                    string.Empty, string.Empty)) == MayExecuteResult.OK)
                                {
                                    linkButtonStatus.IsEnabled = true;
                                }
                            }
                        }
                    }
                }

                // The checkmark shows IsLinkingActivated only on an enabled button; a disabled
                // button is never shown checked.
                if (linkButtonStatus.IsEnabled)
                {
                    linkButtonStatus.IsChecked = linkSettings.IsLinkingActivated;
                }
            }

            return linkButtonStatus;
        }

        /// <summary>
        ///     Executes the command associated with the 'Link' button.
        /// </summary>
        internal static void ExecuteLinkButtonCheckedChanged(bool buttonChecked,
            LinkSourceType linkSourceType, IChangeCommandTarget commandTarget)
        {
            ILinkSettings curValue = commandTarget.QueryStatusObject
                                     <ILinkSettings>("LinkSettings", linkSourceType);

            if (curValue == null)
            {
                return;
            }

            // Warning: If linking is deactivated, ILinkSettings.LinkedSourceId still remains unchanged! It is not changed to
            // string.Empty
            IChangeCommand command = null;

            if (buttonChecked)
            {
                // Can show a selection dialog; if it is cancelled or no source is found, command
                // stays null and nothing runs.
                ILinkSource linkSource = GetLinkSource(linkSourceType, commandTarget);
                if (linkSource != null)
                {
                    command = LinkSettingsCommands.CreateChangeLinkSourceCommand(
                        linkSourceType, curValue.LinkedSourceId, linkSource.Id);
                }
            }
            else
            {
                // deactivate the link settings, but keep the information about the linked source id
                command = LinkSettingsCommands.CreateChangeLinkSourceCommand(linkSourceType, curValue.LinkedSourceId, string.Empty);
            }

            if (command != null)
            {
                if (commandTarget.MayExecute(command) == MayExecuteResult.OK)
                {
                    commandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        ///     Determines which link source to use based on the current environment.
        /// </summary>
        /// <param name="linkSourceType">The type of link source which provides the data for a pane.</param>
        /// <param name="commandTarget"></param>
        /// <returns>Link source used by the specified environment.</returns>
        public static ILinkSource GetLinkSource(LinkSourceType linkSourceType, IChangeCommandTarget commandTarget)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            ILinkSource linkSource = commandTarget.QueryStatus("SelectedLinkSource", linkSourceType) as ILinkSource;

            if (linkSource != null)
            {
                return linkSource;
            }

            var environment = commandTarget.QueryStatus("Environment") as IDataPresentationEnvironment;

            linkSource = null;

            if (environment != null && environment.ActiveLinkSourceContainer != null)
            {
                // We want to update the link button on a data presentation pane based on the presence of a
                // link source that is from the current environment. Conceptual the silent mode is fine (do not show
                // a link source selection dialog box, the link button shall be disabled). However we found that the
                // current implementation in many cases cannot find a link source which indeed is available within the
                // current environment. This is due to the interplay between user groups on the different panes as
                // well as the fact that we do not know in advance whether a presentation pane will show report objects
                // with link source data or not. As a work around we prefer a link source which has a name information.

                var linkSources = environment.ActiveLinkSourceContainer.GetLinkSources(true);

                if (linkSources != null)
                {
                    var sourcesWithNameInfo = linkSources.Where(link => link.LinkSourceType == linkSourceType);

                    // Where never returns null, so this test always passes.
                    if (sourcesWithNameInfo != null)
                    {
                        //Past through if one and only one link source of the specified link source type was found
                        if (sourcesWithNameInfo.Count() == 1)
                        {
                            linkSource = sourcesWithNameInfo.FirstOrDefault();
                        }
                        else
                        {
                            // If sourcesWithNameInfo holds not a single link source, test it for existence
                            // If it is empty/null,
                            // make a new query for link sources without name info
                            if (!sourcesWithNameInfo.Any())
                            {
                                // This fallback list is not filtered by linkSourceType, so sources
                                // of other types can be picked or offered in the dialog.
                                sourcesWithNameInfo = environment.ActiveLinkSourceContainer.GetLinkSources(false);
                            }

                            if (sourcesWithNameInfo != null && sourcesWithNameInfo.Any())
                            {
                                //Again, pass through if one and only one link source was found
                                if (sourcesWithNameInfo.Count() == 1)
                                {
                                    linkSource = sourcesWithNameInfo.FirstOrDefault();
                                }
                                //If there are more than one, open a dialog to select one link source 
                                else
                                {
                                    // Modal dialog preset to the first candidate; any result other
                                    // than OK leaves linkSource null.
                                    using (var linkSourceSelectionDialog = new LinkSourceSelectionDialog(linkSourceType))
                                    {
                                        //Prefill set of available link sources
                                        linkSourceSelectionDialog.AvailableLinkSources = sourcesWithNameInfo;

                                        //Set the first available link source as default
                                        linkSourceSelectionDialog.SelectedLinkSource = sourcesWithNameInfo.FirstOrDefault();

                                        if (linkSourceSelectionDialog.ShowDialog() == DialogResult.OK)
                                        {
                                            linkSource = linkSourceSelectionDialog.SelectedLinkSource;
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }

            return linkSource;
        }
        #endregion Class Methods (Controller)
    }
}
