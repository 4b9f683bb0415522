using System;
using System.Collections;

namespace Gardatra.Upgrade10To11
{
	// Defines a copy operation failure information.
	class CopyFault 
	{

		// Construction
		public CopyFault(bool isFile, string source, string destination, string error) 
		{
			this.IsFile = isFile; 
			this.Source = source; 
			this.Destination = destination; 
			this.Error = error;
		}
		/// <summary>
		/// Set to false for folder-creation failures and to true for file-copy failures.
		/// </summary>
		public bool IsFile;

		// Fault file/folder
		public string Source;

		// Destination file/folder
		public string Destination;

		// Error description
		public string Error;

		// Displays represntation
		public override string ToString() 
		{
			// The text is German because it is shown through the progress callback.
			return String.Format("Fehler beim Kopieren: {0} -> {1} ({2})", this.Source, this.Destination, Error);
		}
	}

	// Represents a collection of copy operation faults.
	class CopyFaults : CollectionBase {

		// Adds a new fault to the table.
		public void Add(CopyFault cf) 
		{
			// This typed wrapper stores only CopyFault instances, so the cast in the indexer
			// holds.
			List.Add(cf);
		}

		// Indexer
		public CopyFault this[int index] {
			get { return (CopyFault)List[index]; }
			set { List[index] = value; }
		}
	}
}
