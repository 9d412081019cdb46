/*
 * Callback interfaces: one load notification, and one that dispatches an API call by string names
 * with object arguments.
 */
namespace Helpshift {
	using System;

	public interface IDexLoaderListener {
		void onDexLoaded();
	}
}
namespace Helpshift {
	using System;

	public interface IWorkerMethodDispacther {
		void resolveAndCallApi(String methodIdentifier, String api, Object[] args);
	}
}
