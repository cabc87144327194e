using System;
using System.Linq;
using Mivotor.Chromeleon.Common;
using log4net;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    internal class SimpleCommandContext : ICommandContext
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof (SimpleCommandContext));

        private IDataPresentationEnvironment m_DataPresentationEnvironment;

        public SimpleCommandContext(IDataPresentationEnvironment env)
        {
            Environment = env;
        }

        public IDataPresentationEnvironment Environment
        {
            get { return m_DataPresentationEnvironment; }
            set
            {
                // Assigning the same environment again does nothing, so the warning is logged only
                // once per actual change.
                if (m_DataPresentationEnvironment == value) return;

                if (value == null)
                {
                    // Null is still stored; the warning is the only sign that the context is
                    // unusable.
                    s_Log.Warn("No studio environment, the simple command context won't work");
                }

                m_DataPresentationEnvironment = value;
            }
        }

        /// <summary>
        /// Get the corresponding Chromeleon DataItem associated with the top open frame.
        /// </summary>
        private static Data.IDataItem GetAssociatedDataItem()
        {
            // get the most front open frame (which may not be the frame that the by event was triggered from - menu right click etc)
            FrameInfo frame = FrameManager.OpenFrames.FirstOrDefault(f => f.Frame != null);
            // No open frame has a live Frame, so there is no item whose navigator could be
            // refreshed.
            if (frame == null)
            {
                return null;
            }
            return frame.DataItem;
        }

        /// <summary>
        /// Refreshes the front frame navigator node
        /// </summary>
        public void Refresh()
        {
            // Only if the console is available
            Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IConsoleProxy cons = ServiceLocator.GetService<Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IConsoleProxy>();
            // Without a console service, for example when no console is running, the refresh does
            // nothing.
            if (cons != null)
            {
                Data.IDataItem dataItem = GetAssociatedDataItem();
                if (null != dataItem)
                    cons.Refresh(dataItem.Url, true);
            }
        }
    }
}
