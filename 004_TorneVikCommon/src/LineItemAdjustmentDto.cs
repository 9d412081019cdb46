/*
 * Adjustment for one commodity; the int quantity is stored converted in a private double and
 * converted back whenever read or serialized.
 */
namespace TorneVik.Common
{
	using ProtoBuf;

	[ProtoContract]
	public class LineItemAdjustmentDto
	{
		private double _quantity;

		[ProtoMember(1)]
		public string CommodityKey { get; set; }

		[ProtoMember(2)]
		public int Quantity
		{
			get { return ObfuscatorUtility.UnobfuscateValue(_quantity); }
			set { _quantity = ObfuscatorUtility.ObfuscateValue(value); }
		}
	}
}
