/*
 * SDK environment choice; Sandbox is 0, so an unset value means Sandbox.
 */
namespace com.adjust.sdk {
	public enum AdjustEnvironment {
		Sandbox,
		Production,
	}
}
