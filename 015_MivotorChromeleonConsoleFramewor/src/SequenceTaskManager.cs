using Mivotor.Chromeleon.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Creates injection tasks for sequences.
    /// </summary>
    internal class SequenceTaskManager
    {
        private readonly object m_SyncLock = new object();
        /// <summary>
        /// Tasks are grouped by sequence Uri. The map is emptied when idle processing takes the
        /// pending work, so an empty map means no idle handler is attached.
        /// </summary>
        private readonly Dictionary<Uri, List<SequenceTask>> m_SequenceTaskGroups = new Dictionary<Uri, List<SequenceTask>>();

        /// <summary>
        /// Adds a sequence taks.
        /// </summary>
        /// <param name="sequenceUri">Sequence Uri.</param>
        /// <param name="channel">Channel.</param>
        /// <param name="workData">Work data.</param>
        /// <param name="createInjectionTask">Action to perform after the injection task has been created.</param>
        /// <param name="subscriber">Injection task subscriber.</param>
        public void AddTask(Uri sequenceUri, string channel, object workData, Action<IInjection, string, object, InjectionTaskSubscriber> createInjectionTask, InjectionTaskSubscriber subscriber)
        {
            lock (m_SyncLock)
            {
                // The idle handler is attached only on the move from empty to non-empty. Later
                // adds join the same pending batch, so the handler is never attached twice.
                bool creationRequired = m_SequenceTaskGroups.Count == 0;

                SequenceTask sequenceTask;
                List<SequenceTask> sequenceTasks;
                if (!m_SequenceTaskGroups.TryGetValue(sequenceUri, out sequenceTasks))
                {
                    // Not found in sequence group dictionary, so add a new one and a new sequence task to the group.
                    sequenceTask = new SequenceTask(sequenceUri, channel, workData, createInjectionTask);
                    
                    sequenceTasks = new List<SequenceTask> { sequenceTask };
                    m_SequenceTaskGroups.Add(sequenceUri, sequenceTasks);
                }
                else
                {
                    // Found in sequence group dictionary, search for similar sequence task.
                    sequenceTask = sequenceTasks.FirstOrDefault(item => item.Equals(sequenceUri, channel, workData));
                    if (sequenceTask == null)
                    {
                        // Similar sequence task not found, so add a new sequence task to the group.
                        sequenceTask = new SequenceTask(sequenceUri, channel, workData, createInjectionTask);
                        sequenceTasks.Add(sequenceTask);
                    }
                }

                sequenceTask.Subscribe(subscriber);

                if (creationRequired)
                {
                    // No tasks are running, so wait until the Form.Idle event to create new injection tasks.
                    // Do this because the Form.Idle event will be raised simultaneously with the dialog's idle event.
                    // Do not use the dialog’s idle event. Or a sequence tree’s BeginInvokeAction method. Because the dialog
                    // may not be open. In which case, the event will not be received and the data won’t be available.
                    Application.Idle += OnApplicationIdle;
                }
            }
        }

        /// <summary>
        /// Removes sequence tasks.
        /// </summary>
        /// <param name="sequenceUri">Sequence Uri.</param>
        /// <param name="channel">Channel.</param>
        /// <param name="subscribers">Subscribers.</param>
        public void RemoveTasks(Uri sequenceUri, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            lock (m_SyncLock)
            {
                List<SequenceTask> sequenceTasks;
                if (m_SequenceTaskGroups.TryGetValue(sequenceUri, out sequenceTasks))
                {
                    // If a specific channel is provided, get the sequence tasks with a channel that matches the provided channel.
                    // Otherwise, get all the sequence tasks with one or more subscribers.
                    List<SequenceTask> foundSequenceTasks;
                    // Channels are compared case-insensitively by current culture. A null or empty
                    // channel applies the unsubscribe to every task of the sequence.
                    if (!string.IsNullOrEmpty(channel))
                        foundSequenceTasks = sequenceTasks.Where(item => string.Equals(item.Channel, channel, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    else
                        foundSequenceTasks = sequenceTasks.ToList();

                    // For the sequence tasks in the group unsubscribe the specified subscribers.
                    foreach (var sequenceTask in foundSequenceTasks)
                    {
                        foreach (var subscriber in subscribers)
                        {
                            sequenceTask.Unsubscribe(subscriber); // Modifies sequenceTask.Subscribers.
                        }

                        if (!sequenceTask.Subscribers.Any()) // Ex. wouldn’t execute if no subscribers.
                        {
                            // This collection operation is legal, because the enumerated collection is a separate list
                            // created by ToList, not the group itself.
                            sequenceTasks.Remove(sequenceTask);
                        }
                    }

                    // If no sequence tasks remain in the group, remove the group from the dictionary.
                    if (!sequenceTasks.Any())
                    {
                        // When the last group is removed, the map is empty but the idle handler
                        // stays attached. The next idle pass then finds nothing and detaches
                        // itself.
                        m_SequenceTaskGroups.Remove(sequenceUri);
                        if (m_SequenceTaskGroups.Count == 0) // Ex. unneeded.
                        {
                            m_SequenceTaskGroups.Clear(); // Minimizes memory usage and increases the probability of continuing to listen for idle events.
                        }
                    }
                }
            }
        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
            // Detaching first makes each add run at most one pass. Tasks added while this pass
            // runs start a new batch and attach the handler again.
            Application.Idle -= OnApplicationIdle;
            ExecuteTasks();
        }

        private void ExecuteTasks()
        {
            List<KeyValuePair<Uri, List<SequenceTask>>> sequenceTaskGroups;

            // Cache the sequences and sequence tasks.
            lock (m_SyncLock)
            {
                sequenceTaskGroups = m_SequenceTaskGroups.ToList(); // Safe to enumerate as it's now a new object.
                // The result set is generated immediately and doesn't change after it's created.
                m_SequenceTaskGroups.Clear();
            }

            // Create injection tasks for the cached sequences and sequence tasks.
            // Ex. For a tree with 1000 sequence (or injection) tasks, just waits as tasks are created, but doesn't execute each task.
            if (sequenceTaskGroups.Count > 0)
            {
                foreach (KeyValuePair<Uri, List<SequenceTask>> pair in sequenceTaskGroups)
                {
                    List<SequenceTask> sequenceTasks = pair.Value;

                    try
                    {
                        ISequence sequence;
                        // A sequence that cannot be found or is null gets no injection tasks, but
                        // its tasks still report completion.
                        if (InjectionTaskManager.TryGetDataItem(pair.Key, out sequence))
                        {
                            if (sequence != null)
                            {
                                foreach (IInjection injection in sequence.Injections)
                                {
                                    CreateInjectionTasks(injection, sequenceTasks);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // If any injection of a sequence throws, completion is not reported for
                        // that sequence's tasks, and processing moves on to the next sequence.
                        continue;
                    }

                    // Signal Sequence Tree to start monitoring for tasks.
                    foreach (SequenceTask sequenceTask in sequenceTasks)
                    {
                        sequenceTask.ReportCompletion();
                    }
                }
            }
        }

        private static void CreateInjectionTasks(IInjection injection, IEnumerable<SequenceTask> sequenceTasks)
        {
            // Each subscriber gets its own callback per injection. For example, 3 injections, 2
            // tasks and 2 subscribers each give 12 calls.
            foreach (SequenceTask sequenceTask in sequenceTasks)
            {
                foreach (var subscriber in sequenceTask.Subscribers)
                {
                    sequenceTask.CreateInjectionTask.Invoke(injection, sequenceTask.Channel, sequenceTask.WorkData, subscriber);
                }
            }
        }
    }
}
