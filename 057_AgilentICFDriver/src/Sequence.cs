/*
 * Declares the states and read-only views of a sequence and its runs, which SequenceEngine's
 * nested classes implement. A run starts as Scheduled and takes its later states from its sample,
 * while the sequence steps from Scheduled to Complete.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    enum SequenceState
    {
        Scheduled,
        PreSequence,
        Executing,
        PostSequence,
        Complete
    }

    enum SequenceRunState
    {
        Scheduled,
        Preparing,
        Executing,
        Acquiring,
        Completed
    }

    interface ISequenceRun
    {
        string ID { get; }

        SequenceRunState State { get; }

        SampleEntry SampleEntry { get; }

        ISample Sample { get; }

        event EventHandler StateChanged;

        bool Aborted { get; }

        string Error { get; }
    }

    interface ISequence : IDisposable
    {
        SequenceState State { get; }

        event EventHandler StateChanged;

        IEnumerable<ISequenceRun> Runs { get; }
    }
}
