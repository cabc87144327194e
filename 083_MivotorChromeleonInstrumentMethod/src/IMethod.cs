using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>The properties a method (and its nodes) tells changes of, by these names.</summary>
    public enum SyntaxNodeProperty
    {
        /// <summary>The comment of the method.</summary>
        Comment,
        /// <summary>The method was modified (Modified became true, or a further change came).</summary>
        ModifiedEvents
    }

    /// <summary>An instrument method: its steps are its children (a syntax tree).</summary>
    public interface IMethod : INotifyPropertyChanged, ISyntaxNode
    {
        /// <summary>The symbols of the instrument the method runs on; setting them resolves the steps' symbols again.</summary>
        ISymbolTable SymbolTable { get; set; }

        /// <summary>What the method is for.</summary>
        MethodType Type { get; }

        /// <summary>Names that a symbol path may use in place of text ({name} in a path), with their values.</summary>
        System.Collections.Generic.IDictionary<string, string> Macros { get; }

        /// <summary>Raised when the method gets another symbol table.</summary>
        event EventHandler SymbolTableChanged;

        /// <summary>The comment (description) of the method.</summary>
        new string Comment { get; }

        /// <summary>When the method's timed steps run.</summary>
        IMethodRuntimeInfo GetRunTimeInfo();

        /// <summary>The program of the older data system the method was imported from (null when none).</summary>
        ILegacyMethod LegacyMethod { get; }

        /// <summary>Whether the method changed since it was last stored; the owner clears it after storing.</summary>
        bool Modified { get; set; }

        /// <summary>The data blocks the method carries (its script, data of other programs).</summary>
        IMethodData MethodData { get; }
    }

    /// <summary>The data blocks of a method, one per id.</summary>
    public interface IMethodData : System.Collections.Generic.IEnumerable<IMethodDataBlock>
    {
        /// <summary>Adds the block, or replaces the block of the same id.</summary>
        void SetData(IMethodDataBlock block);
    }

    /// <summary>One block of method data, known by its id.</summary>
    public interface IMethodDataBlock
    {
        string ID { get; }
    }

    /// <summary>When a method's timed steps run.</summary>
    public interface IMethodRuntimeInfo
    {
        /// <summary>From the method's start to the time of its last timed step.</summary>
        MethodTimeRange TimeTableRange { get; }
    }

    /// <summary>A range of method times.</summary>
    public struct MethodTimeRange
    {
        public MethodTimeRange(MethodTime start, MethodTime end)
        {
            Start = start;
            End = end;
        }

        public MethodTime Start { get; private set; }

        public MethodTime End { get; private set; }

        /// <summary>How long the range lasts.</summary>
        public System.TimeSpan GetSpan()
        {
            return System.TimeSpan.FromMilliseconds((double)End.Ticks - Start.Ticks);
        }
    }

    /// <summary>The program of the older data system a method was imported from.</summary>
    public interface ILegacyMethod
    {
        /// <summary>The lines of the program, each ending with a line break.</summary>
        string Script { get; }
    }
}
