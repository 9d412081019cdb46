/*
 * Option enums covering how MessagePack handles nil members and whether objects are laid out as
 * arrays or maps.
 */
namespace Cymetec.Platform.MessagePack {
	using System;

	public enum NilImplication {
		MemberDefault = 0,
		Null = 1,
		Prohibit = 2,
	}
}
namespace Cymetec.Platform.MessagePack {
	using System;

	public enum SerializationMethod {
		Array = 0,
		Map = 1,
	}
}
