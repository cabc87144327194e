/*
 * Wraps a data item that must also be an ICmFormattedSerializable so that it is written while a
 * named condition is defined on the target. An empty condition writes the item with no define
 * added.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    using System;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Common.Serialization;

    internal class ConditionedFormattedSerializable : ICmFormattedSerializable
    {
        public ConditionedFormattedSerializable(IDataItem serializable, string condition)
        {
            // This check is what lets WriteTo cast Serializable to ICmFormattedSerializable
            // without testing it again.
            if (!(serializable is ICmFormattedSerializable))
            {
                throw new ArgumentException("parameter must be also an instance of ICmFormattedSerializable", "serializable");
            }

            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            Serializable = serializable;
            Condition = condition;
        }

        public IDataItem Serializable { get; private set; }

        public string Condition { get; private set; }

        public void AddDefinesTo(ICmFormattedSerializationTarget target)
        {
            if (!string.IsNullOrEmpty(Condition))
            {
                target.Conditions.AddDefine(Condition, true);
            }
        }

        public void RemoveDefinesFrom(ICmFormattedSerializationTarget target)
        {
            if (!string.IsNullOrEmpty(Condition))
            {
                target.Conditions.RemoveDefine(Condition);
            }
        }

        /// <summary>
        /// The define is added before the inner write and removed after it, so it is in effect only
        /// while the wrapped item writes.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            this.AddDefinesTo(target);
            ((ICmFormattedSerializable)Serializable).WriteTo(target);
            this.RemoveDefinesFrom(target);
        }
    }
}
