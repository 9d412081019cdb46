/*
 * Keeps MessagePack-serialized batches in an in-memory dictionary keyed by a new GUID, with no
 * limit, so they are lost when the instance goes away.
 */
using System;
using System.Collections.Generic;
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
	public class VolatileMemoryBatchRepository : IEventBatchRepository
	{
        public Action OnPersisted { get; set; }
        public Action OnDeleted { get; set; }

        private Dictionary<string, byte[]> persistedBatches = new Dictionary<string, byte[]>();
        
		public string Persist(EventBatch batch)
		{
			Guid guid = Guid.NewGuid();
            string id = guid.ToString("N");
            var data = MsgPackSerializer.SerializeObject(batch);
            this.persistedBatches[id] = data;
			
			if (OnPersisted != null) {
				OnPersisted();
			}
			
			return id;
		}

        public void Delete(string id)
		{
			if (id != null) {
                // OnDeleted fires even when the id was not present.
                this.persistedBatches.Remove(id);
				
				if (OnDeleted != null) {
					OnDeleted();
				}
			}
		}
		
        public IEnumerable<string> PersistedBatches
        {
			get
			{
                // The keys are copied first so callers may Delete while enumerating.
                foreach (string id in new List<string>(this.persistedBatches.Keys)) {
                    yield return id;
                }
			}
		}

        public byte[] Get(string id) {
            byte[] data = null;
            // A missing id gives null; a null id makes TryGetValue throw.
            this.persistedBatches.TryGetValue(id, out data);
            return data;
        }
	}
}
