using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.AdminConsole.Model;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Defines static methods related to AuditTrailViewer.
    /// </summary>
    public static class AuditTrailVisualizerManager
    {
        static private Dictionary<string, IAuditTrailVisualizer> m_LoadedVisualizer;
        static private Dictionary<string, AdminConsolePluginClassInfo> m_RegisteredPlugins;
        /// <summary>
        /// The default visualizer is created once and shared by every category that has no usable
        /// plug-in.
        /// </summary>
        static private IAuditTrailVisualizer m_DefaulVisualizer;
        
        /// <summary>
        /// Gets an audit trail visualizer which implements the standard visualizer proces
        /// for the audit trail entries stored in overview table of service audit trail.
        /// </summary>
        public static IAuditTrailVisualizer DefaultVisualizer
        {
            get
            {
                if (m_DefaulVisualizer == null)
                {
                    m_DefaulVisualizer = new AuditTrailVisualizer();
                }
                return m_DefaulVisualizer;
            }
        }

        static private AdminConsolePluginClassInfo FindPluginClassInfo(string slotCategory)
        {
            // The plug-in table is built on the first lookup only, so plug-ins listed later are
            // not seen. If two plug-ins share an Id, the last one listed wins.
            if(m_RegisteredPlugins == null)
            {
                m_RegisteredPlugins = new Dictionary<string, AdminConsolePluginClassInfo>();
                foreach(AdminConsolePluginClassInfo pi in AdminConsolePlugins.AuditTrailVisualizerList)
                {
                    m_RegisteredPlugins[pi.Id] = pi;
                }
            }//end if
            AdminConsolePluginClassInfo result;
            // On a miss, result stays null, and the caller then uses the default visualizer.
            m_RegisteredPlugins.TryGetValue(slotCategory, out result);
            return result;
        }

        /// <summary>
        /// Any failure to get a plug-in instance falls back to DefaultVisualizer: no registered
        /// plug-in, a null instance, or an object that does not implement IAuditTrailVisualizer.
        /// </summary>
        static private IAuditTrailVisualizer CreateVisualizer(string slotCategory)
        {
            AdminConsolePluginClassInfo pi = FindPluginClassInfo(slotCategory);
            if(pi == null)
            {
                return DefaultVisualizer;
            }
            object newInstance = pi.CreateInstance();
            if(newInstance == null)
            {
                return DefaultVisualizer;
            }
            IAuditTrailVisualizer result = pi.CreateInstance() as IAuditTrailVisualizer;
            if(result == null)
            {
                return DefaultVisualizer;
            }
            return result;
        }

        /// <summary>
        /// Get the audit trail visualizer instance to visualize the audit trail entries stored in a audit trail slot.
        /// </summary>
        /// <param name="slotCategory">The category name of a audit trail slot.</param>
        /// <returns> A IAuditTrailVisualizer object</returns>
        public static IAuditTrailVisualizer GetVisualizer(string slotCategory)
        {
            // Validation comes before any dictionary access, so the dictionary is never given a
            // category that fails IsValidCategoryName.
            if(!AdminAuditTrailSlot.IsValidCategoryName(slotCategory))
            {
                throw new ArgumentException("Invalid audit trail slot category name: " + (slotCategory == null ? "null" : slotCategory));
            }
            
            IAuditTrailVisualizer result = null;
            // On the first call the cache is only created, because there is nothing yet to look
            // up.
            if(m_LoadedVisualizer == null)
            {
                m_LoadedVisualizer = new Dictionary<string, IAuditTrailVisualizer>();
            }
            else
            {
                m_LoadedVisualizer.TryGetValue(slotCategory, out result);
            }
            if(result == null)
            {
                result = CreateVisualizer(slotCategory);
                // Fallbacks are cached as well, so each category resolves to a plug-in at most
                // once. Later calls return the same instance, including the shared default.
                m_LoadedVisualizer[slotCategory] = result;
            }
            return result;
        }

        /// <summary>
        /// Get the audit trail visualizer instance to visualize the audit trail entries stored in a audit trail slot.
        /// </summary>
        /// <param name="slot">The audit trail slot to be visualized.</param>
        /// <returns> A IAuditTrailVisualizer object</returns>
        public static IAuditTrailVisualizer GetVisualizer(AdminAuditTrailSlot slot)
        {
            if(slot == null)
            {
                throw new ArgumentNullException("slot");
            }
            return GetVisualizer(slot.Category);
        }
    }

}
