using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// An instrument method: its comment and its data blocks (one per id), bound to the symbols of an instrument
    /// while it is edited or run. A change of either marks it modified.
    /// </summary>
    public class Method : IMethod, IMethodData, ICmSerializable
    {
        private readonly List<IMethodDataBlock> m_Blocks = new List<IMethodDataBlock>();
        private ISymbolTable m_SymbolTable;
        private string m_Comment;
        private bool m_Modified;

        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set
            {
                if (m_SymbolTable == value)
                    return;
                m_SymbolTable = value;
                SymbolTableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SymbolTableChanged;

        public string Comment
        {
            get { return m_Comment; }
            set
            {
                if (m_Comment == value)
                    return;
                m_Comment = value;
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
            ICmSerializationTarget data = target.AddSubTarget("MethodData");
            for (int i = 0; i < m_Blocks.Count; i++)
            {
                data.WriteObject("Block" + i, m_Blocks[i]);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadString("Comment", out m_Comment, false);
            m_Blocks.Clear();
            ICmSerializationSource data = source.GetSubSource("MethodData", false);
            if (data == null)
                return;
            foreach (ICmSerializationSource block in data.SubSources)
            {
                object value = null;
                try
                {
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
