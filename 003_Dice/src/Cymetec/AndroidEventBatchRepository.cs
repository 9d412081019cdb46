/*
 * Android variant of the file-based batch repository, adding no behaviour.
 */
namespace Cymetec {
	public class AndroidEventBatchRepository : FileBasedEventBatchRepository {
		public AndroidEventBatchRepository(): base() {
		}
	}
}
