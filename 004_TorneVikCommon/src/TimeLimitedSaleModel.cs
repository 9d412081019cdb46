/*
 * Protocol Buffers contracts for a time-limited sale: a user's sale assignment, and a model built
 * from it that keeps the start time, the duration in seconds and the message.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
#pragma warning disable 618
    [ProtoContract]
    public class TimeLimitedSaleModel
    {
        /// <summary>
        /// Declared explicitly because adding the copying constructor removes the implicit
        /// parameterless one.
        /// </summary>
        public TimeLimitedSaleModel()
        {
        }

        /// <summary>
        /// Copies every field except VariantId; a null assignment throws NullReferenceException.
        /// </summary>
        public TimeLimitedSaleModel(UserSaleAssignment userSaleAssignment)
        {
            StartTime = userSaleAssignment.StartTime;
            DurationSeconds = userSaleAssignment.DurationSeconds;
            SaleMessage = userSaleAssignment.SaleMessage;
        }

        [ProtoMember(1)] 
        public DateTime StartTime { get; set; }

        [ProtoMember(2)]
        public int DurationSeconds { get; set; }

        [ProtoMember(3)]
        public string SaleMessage { get; set; }
    }

    [ProtoContract]
    public class UserSaleAssignment
    {
        [ProtoMember(1)]
        public int VariantId { get; set; }

        [ProtoMember(2)]
        public DateTime StartTime { get; set; }

        [ProtoMember(3)]
        public int DurationSeconds { get; set; }

        [ProtoMember(4)]
        public string SaleMessage { get; set; }
    }
#pragma warning restore 618
}
