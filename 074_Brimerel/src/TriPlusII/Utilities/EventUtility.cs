/*
 * Static facade that forwards publish, subscribe and unsubscribe calls to the shared EventManager
 * through its IEventManager interface, and does nothing when that instance is null.
 */
using System;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Utilities
{
    public class EventUtility
    {
        /// <summary>
        /// Resolved once when the class is first used, so every call goes to the same manager.
        /// </summary>
        private static readonly IEventManager Instance = Singleton<EventManager>.Instance;
        #region Events EventMgr

        public static void PublishEvent(object sender, eEventType type, string name, object data)
        {
            if (Instance != null)
            {
                Instance.PublishEvent(sender, type, name, data);
            }
        }

        public static void SubscribeEvent(eEventType type, string name, DataEventHandler eh)
        {
            if (Instance != null)
            {
                Instance.Subscribe(type, name, eh);
            }
        }

        public static void UnsubscribeEvent(eEventType type, string name, DataEventHandler eh)
        {
            if (Instance != null)
            {
                Instance.Unsubscribe(type, name, eh);
            }
        }
        #endregion

    }
}
