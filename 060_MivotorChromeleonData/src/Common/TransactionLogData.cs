using System;
using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common
{
    // ***************** WARNING!!!!! *************************
    // Do not modify the members of this serializable structure without checking whether you really need to increment the Chromeleon Data Model Version!!!!!

    /// <summary>
    /// Class representing a row in the TransactionLog table
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class TransactionLogData : ICloneable
    {
        /// <summary>
        /// Gets or sets the id of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(1, IsRequired = false)]
        public Guid Id { get; set; }
        /// <summary>
        /// Gets or sets the number of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(2, IsRequired = false)]
        public long Number { get; set; }
        /// <summary>
        /// Gets or sets the user id of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(3, IsRequired = false)]
        public Guid UserId { get; set; }
        /// <summary>
        /// Gets or sets the start time of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(4, IsRequired = false)]
        public DateTimeOffset StartTime { get; set; }
        /// <summary>
        /// Gets or sets the duration of the row
        /// </summary>
        [ProtoMember(5, IsRequired = false)]
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Gets or sets the comment of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(6, IsRequired = false)]
        public string Comment { get; set; }
        /// <summary>
        /// Gets or sets the data vault name of the row
        /// </summary>
        [ProtoMember(7, IsRequired = false)]
        [CmDataMember()]
        public string DataVaultName { get; set; }
        /// <summary>
        /// Gets or sets the client computer of the row
        /// </summary>
        [CmDataMember()]
        [ProtoMember(8, IsRequired = false)]
        public string ClientComputer { get; set; }

        /// <summary>
        /// Gets or sets the duration of the row in terms of TotalSeconds
        /// </summary>
        [ProtoMember(9, IsRequired = false)]
        [CmDataMember()]
        public double DurationTotalSeconds 
        { 
            // Duration carries tag 5 but no CmDataMember, so under the data contract the duration
            // crosses the wire only through this property, as seconds.
            get
            { 
                // Example: a Duration of 1.5 seconds (15,000,000 ticks) gives 1.5.
                return Duration.TotalSeconds;
            } 
            // Converts seconds to ticks, at 10,000,000 ticks per second. Example: 2.25 becomes
            // 22,500,000 ticks. The cast truncates, so anything finer than one tick is dropped.
            set
            {
                // Values too large to fit a long tick count do not produce a valid duration.
                Duration = TimeSpan.FromTicks((long)(value * 10000000));
            } 
        }

        /// <summary>
        /// Clones TransactionLogData instance
        /// </summary>
        /// <returns>Duplicated TransactionLogData instance</returns>
        public object Clone()
        {
            // A member-wise copy. All fields are value types or strings, so the clone shares no
            // mutable state. Any new member must be added here, or clones will lose it.
            TransactionLogData clonedData = new TransactionLogData
                                                {
                                                    Id = Id,
                                                    Number = Number,
                                                    UserId = UserId,
                                                    StartTime = StartTime,
                                                    Duration = Duration,
                                                    ClientComputer = ClientComputer,
                                                    Comment = Comment,
                                                    DataVaultName = DataVaultName
                                                };

            // Returned as object to satisfy ICloneable, so callers must cast.
            return clonedData;
        }
    }
}
