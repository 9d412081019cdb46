/*
 * Protocol Buffers contracts describing a commodity and a versioned manifest of commodities keyed
 * by string. The manifest's type parameter is constrained to CommodityDto, so a manifest can carry
 * that class or any subclass of it.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
#pragma warning disable 612
    [ProtobufGenericType(typeof (CommodityManifestResponse<>))]
    public class CommodityDto
    {
        [ProtoMember(1)]
        public string Key { get; set; }
        
        [ProtoMember(2)]
        public string CategoryKey { get; set; }

        [ProtoMember(3)]
        public string Name { get; set; }

        /// <summary>
        /// Cap, RechargeAmount and RechargeTime are nullable, so a commodity can leave any of them
        /// unset instead of sending zero.
        /// </summary>
        [ProtoMember(4)]
        public int? Cap { get; set; }

        [ProtoMember(5)]
        public int? RechargeAmount { get; set; }

        [ProtoMember(6)]
        public TimeSpan? RechargeTime { get; set; }

        [ProtoMember(7)]
        public string CapIncreaseCommodityKey { get; set; }

        [ProtoMember(8)]
        public bool IsExternal { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class CommodityManifestResponse<T>
        where T : CommodityDto
    {
        [ProtoMember(1)]
        public Dictionary<string, T> AllCommodities { get; set; }

        [ProtoMember(2)]
        public string Version { get; set; }
    }
#pragma warning restore 612
}
