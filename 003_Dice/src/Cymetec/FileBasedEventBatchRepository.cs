/*
 * Stores each serialized event batch as its own file under Unity's persistentDataPath, named by a
 * fresh identifier. The constructor decides once whether the folder is usable, counts existing
 * batch files and deletes oversized ones. Persist, Delete, Get and PersistedBatches touch files
 * only when the folder is usable. numberOfBatches is updated by Persist and Delete, so the cap is
 * enforced without rescanning the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cymetec.Platform;
using UnityEngine;

namespace Cymetec {
public abstract class FileBasedEventBatchRepository : IEventBatchRepository
{
	public const int MaximumPersistedBatches = 100;
    protected const string batchExtension = ".batch";
    protected const string pendingBatchExtension = ".pendingbatch";

	public Action OnPersisted { get; set; }
	public Action OnDeleted { get; set; }
	
    protected string docPath;
	private int numberOfBatches;
	private string dirSeparator;
	private bool canPersist;

    public FileBasedEventBatchRepository() {

		canPersist = true;

        // This local shadows the field; reading DocumentPath fills the field on first use.
        string docPath = this.DocumentPath;
		if (String.IsNullOrEmpty(docPath)) {
			canPersist = false;
		} else if(!Directory.Exists(docPath)) {
			try 
			{ 
				Directory.CreateDirectory(docPath); 
			}
			catch(Exception ex)
			{ 
				UnityEngine.Debug.LogWarning("Unable to create persistence folder at " + docPath + ": " + ex.Message);
				canPersist = false;	
			}
		}
		
		if (canPersist) {
			this.dirSeparator = string.Empty + Path.DirectorySeparatorChar;
			string[] filenames = Directory.GetFiles(DocumentPath, "*" + batchExtension);
			this.numberOfBatches = filenames.Length;
			
			foreach(string filename in filenames) {
				bool valid = true;
				try {
					// A file larger than 100 KiB (102400 bytes), or one whose size cannot be read,
					// is deleted.
					valid = new FileInfo(filename).Length <= (1024*100);
				} catch (Exception) {
					valid = false;
				}
				
				if (!valid) {
					try { File.Delete(filename); }
					catch(Exception ex) {
						UnityEngine.Debug.LogWarning("Failed to delete invalid batch file [" + filename + "]: " + ex);
					}
				}
			}
		}
    }

    public string Persist(EventBatch batch)
    {
        string identifier = null;
		// At the limit nothing is written and null is returned. If the folder is unusable, or the
		// write fails with an IOException, an identifier is still returned although no file
		// exists.
		if (this.numberOfBatches < MaximumPersistedBatches) {
			Guid guid = Guid.NewGuid();
			identifier = guid.ToString("N");
			if (this.canPersist) {
				byte[] batchData = batch.Serialize();
				try {
					// Writing to a .pendingbatch file and then renaming it means the *.batch scans
					// see only complete files.
					string tmpFilename = Path.Combine(this.DocumentPath, identifier + pendingBatchExtension);
					File.WriteAllBytes(tmpFilename, batchData);
					File.Move(tmpFilename, Path.Combine(this.DocumentPath, identifier + batchExtension));
					
					numberOfBatches++;
					if (OnPersisted != null)
						OnPersisted();
				} catch (IOException ex) {
					// If the disk is full, don't throw an exception.
					UnityEngine.Debug.LogWarning("Unable to persist event batch because the disk is full or no longer writable: " + ex.Message);
				}
			}
		}
		
        return identifier;
    }

	public void Delete(string id) {
		// Null and unknown ids are ignored; the counter and OnDeleted change only when a file is
		// actually removed.
		if (id != null && this.canPersist) {
			string file = Path.Combine(this.DocumentPath, id + batchExtension);
			if (File.Exists(file)) {
				File.Delete(file);
				numberOfBatches--;
				if(OnDeleted != null)
					OnDeleted();
			}
		}
	}

    public IEnumerable<string> PersistedBatches
    {
        get {
			if (this.canPersist) {
				foreach(var filename in Directory.GetFiles(DocumentPath, "*" + batchExtension)) {
	                // Strips the extension and the folder to yield the bare identifier; for
	                // example, <folder>/ab12.batch becomes ab12. Files are listed when enumeration
	                // runs.
	                string id = filename.Replace(batchExtension, string.Empty);
					if (id.Contains(this.dirSeparator)) {
						id = id.Substring(id.LastIndexOf(this.dirSeparator) + 1);
					}
					yield return id;
				}
	        }
        }
    }

	public byte[] Get(string id) {
        byte[] bytes = null;
		if (this.canPersist) {
			string fileName = Path.Combine(DocumentPath, id + batchExtension);
			if (File.Exists(fileName)) {
				try {
					bytes = File.ReadAllBytes(fileName);
				} catch(Exception ex) {
					UnityEngine.Debug.LogError("Failed to load raw saved batch id [" + id + "]: " + ex);
				}
			}
		}
		// The result is null when persistence is off, the file is missing or the read failed.
		return bytes;
	}

	protected string DocumentPath
	{
		get
		{
			if (this.docPath == null)
			{
				this.docPath = Application.persistentDataPath;
			}
			return this.docPath;
		}
	}
}
}
