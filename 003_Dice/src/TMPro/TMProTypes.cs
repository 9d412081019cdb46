/*
 * Text rendering support types: enums for caret side, distance field progress, masking, overflow,
 * texture mapping, vertex order and render flags. Small structs hold page, sprite and tag
 * attribute data, and two interfaces cover text elements and tweens.
 */
namespace TMPro {
	using System;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public enum CaretPosition {
		None,
		Left,
		Right,
	}
}
namespace TMPro {
	using System;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public enum Compute_DistanceTransform_EventTypes {
		Processing,
		Completed,
	}
}
namespace TMPro {
	using System;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public interface ITextElement {
		Material sharedMaterial {
			get;
		}
		void Rebuild(CanvasUpdate update);
		Int32 GetInstanceID();
	}
	/// <summary>
	/// Being internal, this can only be implemented inside its own assembly; TweenValue receives a
	/// float progress value and ValidTarget reports whether the target is usable.
	/// </summary>
	internal interface ITweenValue {
		void TweenValue(Single floatPercentage);
		Boolean ignoreTimeScale {
			get;
		}
		Single duration {
			get;
		}
		Boolean ValidTarget();
	}
}
namespace TMPro {
	using System;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public enum MaskingOffsetMode {
		Percentage,
		Pixel,
	}
}
namespace TMPro {
	using System;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public enum MaskingTypes {
		MaskOff,
		MaskHard,
		MaskSoft,
	}
}
namespace TMPro {
	using System;

	/// <summary>
	/// Being Serializable, Unity can save the two font asset references with the object that owns
	/// this struct.
	/// </summary>
	[Serializable]
	public struct TMP_FontWeights {
		public TMP_FontAsset regularTypeface;
		public TMP_FontAsset italicTypeface;
	}
}
namespace TMPro {
	using System;

	public struct TMP_PageInfo {
		public Int32 firstCharacterIndex;
		public Int32 lastCharacterIndex;
		public Single ascender;
		public Single baseLine;
		public Single descender;
	}
}
namespace TMPro {
	using System;

	public struct TMP_SpriteInfo {
		public Int32 spriteIndex;
		public Int32 characterIndex;
		public Int32 vertexIndex;
	}
}
namespace TMPro {
	using System;

	public enum TMP_TextElementType {
		Character,
		Sprite,
	}
}
namespace TMPro {
	using System;

	public struct TagAttribute {
		public Int32 startIndex;
		public Int32 length;
		public Int32 hashCode;
	}
}
namespace TMPro {
	using System;

	/// <summary>
	/// Nonzero values are separate bits (1, 2, 4), so they can be combined with | and tested with
	/// &amp;, even though no [Flags] attribute is present; None is 0.
	/// </summary>
	public enum TagType {
		None = 0,
		NumericalValue = 1,
		StringValue = 2,
		ColorValue = 4,
	}
}
namespace TMPro {
	using System;

	public enum TagUnits {
		Pixels,
		FontUnits,
		Percentage,
	}
}
namespace TMPro {
	using System;

	public enum TextOverflowModes {
		Overflow,
		Ellipsis,
		Masking,
		Truncate,
		ScrollRect,
		Page,
	}
}
namespace TMPro {
	using System;

	/// <summary>
	/// DontRender is 0 and Render sets all eight low bits, so a Render value has every bit in 0xFF
	/// set.
	/// </summary>
	public enum TextRenderFlags {
		DontRender = 0x0,
		Render = 0xFF,
	}
}
namespace TMPro {
	using System;

	public enum TextureMappingOptions {
		Character,
		Line,
		Paragraph,
		MatchAspect,
	}
}
namespace TMPro {
	using System;

	public enum VertexSortingOrder {
		Normal,
		Reverse,
		Depth,
	}
}
namespace TMPro {
	using System;

	/// <summary>
	/// Positions are stored as start indexes and lengths, and the name and value as Int32 hashes,
	/// so tags are compared as numbers rather than as strings.
	/// </summary>
	public struct XML_TagAttribute {
		public Int32 nameHashCode;
		public TagType valueType;
		public Int32 valueStartIndex;
		public Int32 valueDecimalIndex;
		public Int32 valueLength;
		public Int32 valueHashCode;
	}
}
