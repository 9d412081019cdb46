/*
 * Converts an EquippedVanityItems value into a serializable map of string keys to string values.
 * Keys are kept as they are, and each value is converted with AsString.
 */
using System.Collections.Generic;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class EquippedVanityItemsModel
    {
        /// <summary>
        /// Leaves Items null until it is set or filled during deserialization.
        /// </summary>
        public EquippedVanityItemsModel() { }

        public EquippedVanityItemsModel(EquippedVanityItems vanityItems)
        {
            if (null == vanityItems)
            {
                // Every model built from null gets this same static dictionary, so callers must
                // not add entries to its Items.
                Items = Empty;
            }
            else
            {
                // The capacity is set to the source count so that the copy needs no regrowth.
                Items = new Dictionary<string, string>(vanityItems.Items.Count);
                foreach (var kvp in vanityItems.Items)
                {
                    Items[kvp.Key] = kvp.Value.AsString();
                }
            }
        }

        private static readonly Dictionary<string, string> Empty = new Dictionary<string, string>();

        [ProtoBuf.ProtoMember(1)]
        public Dictionary<string, string> Items { get; set; }
    }
}
