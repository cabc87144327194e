/*
 * Holds an instrument method's comment, type, script, macros, symbol table and data blocks, and
 * serves as the root of its syntax tree. The tree is built lazily from the script, symbol table
 * and macros on first use. It is dropped when the script, the symbol table or the stored content
 * changes, so the next access rebuilds it. Setting Type, Script, Comment or a data block sets
 * Modified, and setting Modified to true raises PropertyChanged with ModifiedEvents. WriteTo and
 * ReadFrom store the comment, type, script and blocks; ReadFrom replaces all of them without
 * raising events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// An instrument method: its comment, its steps (its script, read into a syntax tree against the symbols of
    /// the instrument it is bound to; see MethodScript) and its data blocks (one per id). A change of the comment,
    /// the script or a block marks it modified.
    /// </summary>
    public class Method : IMethod, IMethodData, ICmSerializable
    {
        private readonly List<IMethodDataBlock> m_Blocks = new List<IMethodDataBlock>();
        /// <summary>
        /// Macro names compare without case, so FLOW and flow are one key.
        /// </summary>
        private readonly Dictionary<string, string> m_Macros = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private ISymbolTable m_SymbolTable;
        private string m_Comment;
        private string m_Script;
        private MethodType m_Type;
        private bool m_Modified;
        private MethodNode m_Tree;

        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set
            {
                // Compares references: binding the same table again raises no event and keeps the
                // tree. A new table does not set Modified.
                if (m_SymbolTable == value)
                    return;
                m_SymbolTable = value;
                m_Tree = null;
                SymbolTableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public MethodType Type
        {
            get { return m_Type; }
            set
            {
                // There is no equality check, so assigning the current type still sets Modified.
                m_Type = value;
                Modified = true;
            }
        }

        public IDictionary<string, string> Macros
        {
            // Returned live; an edit here is used at the next tree rebuild but does not itself
            // drop the cached tree.
            get { return m_Macros; }
        }

        /// <summary>The steps, one a line (see MethodScript).</summary>
        public string Script
        {
            get { return m_Script; }
            set
            {
                if (m_Script == value)
                    return;
                m_Script = value;
                m_Tree = null;
                Modified = true;
            }
        }

        #region ISyntaxNode

        /// <summary>The steps read from the script against the symbols the method is bound to.</summary>
        private MethodNode Tree
        {
            get
            {
                // The tree is built once and reused until Script, SymbolTable or ReadFrom clears
                // m_Tree.
                if (m_Tree == null)
                {
                    var tree = new MethodNode(this);
                    MethodScript.Read(tree, m_Script, m_SymbolTable, m_Macros);
                    m_Tree = tree;
                }
                return m_Tree;
            }
        }

        /// <summary>
        /// The method is the root node, with id 0 and no parent.
        /// </summary>
        int ISyntaxNode.Id { get { return 0; } }

        ISyntaxNode ISyntaxNode.Parent { get { return null; } }

        public IEnumerable<ISyntaxNode> Children { get { return Tree.Children; } }

        public string DisplayName { get { return m_Comment ?? string.Empty; } }

        public SyntaxNodeType NodeType { get { return SyntaxNodeType.Method; } }

        /// <summary>The node the steps hang from.</summary>
        private class MethodNode : SyntaxNode
        {
            /// <summary>
            /// Takes the display name that is current when the tree is built.
            /// </summary>
            public MethodNode(Method method)
                : base(0, method.DisplayName)
            {
            }

            public override SyntaxNodeType NodeType { get { return SyntaxNodeType.Method; } }
        }

        /// <summary>From the start of the run (or the earliest time before it) to the latest time of a timed step.</summary>
        public IMethodRuntimeInfo GetRunTimeInfo()
        {
            // Only top-level TimeStepNode children count, and steps at the initial time are left
            // out.
            List<MethodTime> times = Tree.ChildNodes.OfType<TimeStepNode>().Select(step => step.Time).Where(time => !time.IsInitial).ToList();
            // The range always includes time 0: steps at -1, 2 and 5 min give -1 to 5, and no
            // timed steps give 0 to 0.
            MethodTime start = MethodTime.FromMinutes(0);
            MethodTime end = start;
            foreach (MethodTime time in times)
            {
                if (time.CompareTo(start) < 0)
                    start = time;
                if (time.CompareTo(end) > 0)
                    end = time;
            }
            return new RuntimeInfo(new MethodTimeRange(start, end));
        }

        private class RuntimeInfo : IMethodRuntimeInfo
        {
            public RuntimeInfo(MethodTimeRange range)
            {
                TimeTableRange = range;
            }

            public MethodTimeRange TimeTableRange { get; private set; }
        }

        /// <summary>The script of the older data system's program the method carries (null when none).</summary>
        public ILegacyMethod LegacyMethod
        {
            // The first LegacyMethodScriptData block, in block order.
            get { return m_Blocks.OfType<LegacyMethodScriptData>().FirstOrDefault(); }
        }

        #endregion

        public event EventHandler SymbolTableChanged;

        public string Comment
        {
            get { return m_Comment; }
            set
            {
                if (m_Comment == value)
                    return;
                m_Comment = value;
                // Raises PropertyChanged for Comment first; Modified then raises it for
                // ModifiedEvents.
                OnPropertyChanged(SyntaxNodeProperty.Comment);
                Modified = true;
            }
        }

        public bool Modified
        {
            get { return m_Modified; }
            set
            {
                m_Modified = value;
                // Clearing the flag raises nothing.
                if (value)
                    OnPropertyChanged(SyntaxNodeProperty.ModifiedEvents);
            }
        }

        public IMethodData MethodData
        {
            get { return this; }
        }

        public void SetData(IMethodDataBlock block)
        {
            if (block == null)
                throw new ArgumentNullException(nameof(block));
            // Keeps one block per ID: a block with an existing ID replaces the old one in its
            // place, so order is kept, and a new ID is appended. Either way the method becomes
            // modified.
            int index = m_Blocks.FindIndex(b => b.ID == block.ID);
            if (index >= 0)
                m_Blocks[index] = block;
            else
                m_Blocks.Add(block);
            Modified = true;
        }

        public IEnumerator<IMethodDataBlock> GetEnumerator()
        {
            return m_Blocks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(SyntaxNodeProperty property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.ToString()));
        }

        #region ICmSerializable

        internal SerializationOptions Options { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Comment", m_Comment);
            target.WriteString("Type", m_Type.ToString());
            target.WriteString("Script", m_Script);
            ICmSerializationTarget data = target.AddSubTarget("MethodData");
            for (int i = 0; i < m_Blocks.Count; i++)
            {
                // Blocks are named Block0, Block1 and so on by list position; the names do not
                // carry the ID.
                data.WriteObject("Block" + i, m_Blocks[i]);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadString("Comment", out m_Comment, false);
            string type;
            source.ReadString("Type", out type, false);
            // A missing or empty type reads as UserTask; a name that MethodType lacks makes
            // Enum.Parse throw.
            m_Type = string.IsNullOrEmpty(type) ? MethodType.UserTask : (MethodType)Enum.Parse(typeof(MethodType), type);
            source.ReadString("Script", out m_Script, false);
            // Fields are set directly, so reading raises no PropertyChanged and does not set
            // Modified.
            m_Tree = null;
            // Blocks are cleared before reading, so a read that throws leaves only the blocks read
            // so far.
            m_Blocks.Clear();
            ICmSerializationSource data = source.GetSubSource("MethodData", false);
            // Without a MethodData part the method has no blocks.
            if (data == null)
                return;
            foreach (ICmSerializationSource block in data.SubSources)
            {
                object value = null;
                try
                {
                    // Each sub-source is read by its name from the MethodData part as an
                    // IMethodDataBlock.
                    data.ReadKnownObject(block.Name, ref value, typeof(IMethodDataBlock), true);
                }
                catch (CmSerializationException)
                {
                    // A block of a program this installation does not know is dropped only where asked.
                    if ((Options & SerializationOptions.IgnoreMissingSubclass) == 0)
                        throw;
                    continue;
                }
                m_Blocks.Add((IMethodDataBlock)value);
            }
        }

        #endregion
    }
}
