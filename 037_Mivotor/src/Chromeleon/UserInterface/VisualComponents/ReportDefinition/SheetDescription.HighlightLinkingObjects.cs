/*
 * Marks which objects on this sheet are linked to a selected object by turning their group markers
 * on, turns markers off for all others, and builds notification text about link partners found
 * outside this sheet. Sources and targets are matched by comparing each target's
 * LinkSettingsCollection entries (LinkedSourceId) with a source's Id. Matches are gathered into a
 * highlight list and removed from a copy of the full object list; markers are set from both lists
 * only after the scan. Two status notifications then tell listeners to re-read the message fields.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.CommonControls.FormulaManager;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Cm6Legacy;
    using ReportFormulaInfo = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects.ReportFormulaInfo;

    /// <summary>
    /// Represents a sheet description
    /// </summary>
    internal partial class SheetDescription : ISheetDescription
    {
        private void HighlightLinkingObjects()
        {
            List<ISheetObject> sheetObjectsHighlightList = new List<ISheetObject>();
            // Starts as a copy of every object so that anything not removed as a link partner ends
            // up with its markers cleared.
            List<ISheetObject> sheetObjectsOrignalList = new List<ISheetObject>(SheetObjectCollection);

            // Reset on each call so a message from an earlier selection does not outlive it; each
            // stays null if no external partner is found.
            this.m_ExternalLinkTargetsNotificationMessage = null;
            this.m_ExternalLinkSourceNotificationMessage = null;

            foreach (ISheetObject item in this.SheetObjectCollection)
            {
                // Only selected objects drive the search; unselected objects are highlighted only
                // when they are partners of a selected one.
                if (!item.Selected)
                    continue;

                // An object that has both a LinkSourceObject and a LinkTargetObject is handled
                // only as a source, because the target branch is an else-if.
                if (item.LinkSourceObject != null)
                {
                    // LinkSourceObject is selected, try to find its corresponding LinkTargetObject in report definition
                    // if found highlight it with corresponding LinkSourceObject
                    var linkingObjects = SheetObjectCollection.Where(
                        s => s.LinkTargetObject != null && s.LinkTargetObject.LinkSettingsCollection.FirstOrDefault(l => l.LinkedSourceId == item.LinkSourceObject.Id) != null).ToList();
                    // The selected source is highlighted only if at least one target on this sheet
                    // references it. The Contains checks keep the list free of duplicates when
                    // several selected objects share partners.
                    if (linkingObjects.Any())
                    {
                        if (!sheetObjectsHighlightList.Contains(item))
                            sheetObjectsHighlightList.Add(item);
                        sheetObjectsOrignalList.Remove(item);

                        foreach (var linkingObject in linkingObjects)
                        {
                            if (!sheetObjectsHighlightList.Contains(linkingObject))
                                sheetObjectsHighlightList.Add(linkingObject);
                            sheetObjectsOrignalList.Remove(linkingObject);
                        }
                    }

                    // LinkSourceObject is selected, try to find its corresponding LinkTargetObject in other sheets in report definition
                    var o = item;
                    // Searches every sheet except this one. A target with several settings that
                    // match the same source Id is yielded once per matching setting.
                    var otherLinkTargetObjects = from sheet in Parent.SheetCollection.Cast<ISheetDescription>().Where(sheet => sheet != this)
                        from s in sheet.SheetObjectCollection.Cast<ISheetObject>()
                        where s.LinkTargetObject != null
                        from linkSettings in s.LinkTargetObject.LinkSettingsCollection.Cast<ILinkSettings>()
                        where linkSettings.LinkedSourceId == o.LinkSourceObject.Id
                        select s;

                    var otherLinkTargetObject = otherLinkTargetObjects.ToList();
                    // Each later selected item that reaches this point overwrites the message, so
                    // the last one processed wins.
                    if (item.ShowExternalLinkMessage && otherLinkTargetObject.Any())
                    {
                        StringBuilder targets = new StringBuilder();

                        foreach (var otherObject in otherLinkTargetObject)
                        {
                            // Each target becomes a link tag with id "sheetId_objectId" and the
                            // target's name; for targets A and B the text is "A", then the
                            // culture's list separator, then "B".
                            targets.Append(String.Format(CultureInfo.CurrentCulture, "<link id={0}_{1}>{2}</link>", otherObject.Parent.Id, otherObject.Id, otherObject.LinkTargetObject.Name));
                            if (otherLinkTargetObject.Last() != otherObject)
                                targets.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                        }

                        this.m_ExternalLinkTargetsNotificationMessage = String.Format(CultureInfo.CurrentCulture,
                            Properties.Resources.ExternalLinkTargetsNotificationMessage, (object)item.Name, (object)targets);
                    }
                }
                else if (item.LinkTargetObject != null)
                {
                    // LinkTargetObject is selected, try to find its corresponding LinkSourceObject in report definition
                    // if found highlight it with corresponding LinkTargetObject
                    ISheetObject linkSourceObject = SheetObjectCollection.FirstOrDefault(s => s.LinkSourceObject != null && item.LinkTargetObject.LinkSettingsCollection.FirstOrDefault(l => l.LinkedSourceId == s.LinkSourceObject.Id) != null);

                    // Only the first matching source on this sheet is highlighted alongside the
                    // selected target.
                    if (linkSourceObject != null)
                    {
                        if (!sheetObjectsHighlightList.Contains(item))
                            sheetObjectsHighlightList.Add(item);
                        sheetObjectsOrignalList.Remove(item);

                        if (!sheetObjectsHighlightList.Contains(linkSourceObject))
                            sheetObjectsHighlightList.Add(linkSourceObject);
                        sheetObjectsOrignalList.Remove(linkSourceObject);
                    }
                    // LinkTargetObject is selected, if could not find any corresponding LinkSourceObject in report definition
                    // try to find it corresponding LinkSourceObject in other sheets in report definition
                    else if (item.ShowExternalLinkMessage)
                    {
                        // The cross-sheet search happens only when no source on this sheet matched
                        // and the item allows external link messages.
                        var o = item;
                        // For each candidate source on another sheet, iterates the selected item's
                        // own link settings to test for a matching LinkedSourceId.
                        var otherLinkSourceObjects = from sheet in Parent.SheetCollection.Cast<ISheetDescription>().Where(sheet => sheet != this)
                            from s in sheet.SheetObjectCollection.Cast<ISheetObject>()
                            where s.LinkSourceObject != null
                            from linkSettings in o.LinkTargetObject.LinkSettingsCollection.Cast<ILinkSettings>()
                            where linkSettings.LinkedSourceId == s.LinkSourceObject.Id
                            select s;

                        // Only the first match is reported. Its message names the item, a link tag
                        // for the source, and the source's sheet name.
                        linkSourceObject = otherLinkSourceObjects.ToList().FirstOrDefault();

                        if (linkSourceObject != null)
                        {
                            m_ExternalLinkSourceNotificationMessage = String.Format(CultureInfo.CurrentCulture,
                                Properties.Resources.ExternalLinkSourceNotificationMessage, (object)item.Name,
                                (object)String.Format("<link id={0}_{1}>{2}</link>", linkSourceObject.Parent.Id, linkSourceObject.Id, linkSourceObject.Name), (object)linkSourceObject.Parent.Name);
                        }
                        else
                        {
                            var sheetObject = item;
                            // When no other sheet holds the source, checks the data processing
                            // link sources supplied by Environment for an Id that one of the
                            // item's link settings references.
                            var linkSources = (from source in Environment.GetDataProcessingLinkSources(false).Cast<ILinkSource>()
                                from linkSettings in sheetObject.LinkTargetObject.LinkSettingsCollection.Cast<ILinkSettings>()
                                where linkSettings.LinkedSourceId == source.Id
                                select source).ToList();

                            var linkSource = linkSources.FirstOrDefault();

                            if (linkSource != null)
                            {
                                // This message names only the item and the link source, with no
                                // link tag, because the source is not a sheet object.
                                m_ExternalLinkSourceNotificationMessage = String.Format(CultureInfo.CurrentCulture,
                                    Properties.Resources.InteractiveLinkSourceNotificationMessage, item.Name, linkSource.Name);
                            }
                        }
                    }
                }
            }

            // The two lists are disjoint, since every highlighted object was removed from the
            // original list, so no object has its marker both set and cleared.
            foreach (var sheetObject in sheetObjectsHighlightList)
                sheetObject.ShowGroupMarkers = true;
            foreach (var item in sheetObjectsOrignalList)
                item.ShowGroupMarkers = false;

            // Both notifications are raised on every call, even when neither message changed.
            NotifyStatusChanged("ExternalLinkTargetsNotificationMessageChanged");
            NotifyStatusChanged("ExternalLinkSourceNotificationMessageChanged");
        }
    }
}
