/*
 * Declares an event-handler delegate that takes a sender and a WorkerFinishedEventArgs.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal delegate void WorkerFinishedHandler(object sender, WorkerFinishedEventArgs e);
}
