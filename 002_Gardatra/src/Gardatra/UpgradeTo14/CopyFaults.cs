/*
 * Holds one failed copy or delete step as source, destination, error text and a file flag, plus a
 * typed, indexable list of them that the copy helpers fill and StartCopy reads.
 */
using System.Collections.Generic;
using UpgradeTo13.Properties;

namespace Gardatra.UpgradeTo14
{
    class CopyFault
    {
        public CopyFault(bool isFile, string source, string destination, string error)
        {
            IsFile = isFile;
            Source = source;
            Destination = destination;
            Error = error;
        }

        public bool IsFile;
        public string Source;
        public string Destination;
        public string Error;

        public override string ToString()
        {
            // Source, Destination and Error fill placeholders {0} to {2} of the COPY_ERROR
            // resource text.
            return string.Format(Resources.COPY_ERROR, Source, Destination, Error);
        }
    }

    class CopyFaults: System.Collections.CollectionBase
    {
        public void Add(CopyFault cf)
        {
            this.List.Add(cf);
        }
        public CopyFault this[int index]
        {
            get { return (CopyFault)(this.List[index]); }
            set { this.List[index] = value; }
        }
    }
}
