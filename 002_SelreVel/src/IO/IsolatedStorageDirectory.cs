/*
 * Represents a directory inside an isolated storage store as an Aspen node. Permission checks
 * report true and the description is empty; deleting and listing go to the store passed in at
 * construction, and their failures come back as an error string rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;


namespace SelreVel.IO
{
    internal class IsolatedStorageDirectory : AspenNode, IAspenDirectory
    {
        private IsolatedStorageFile store;

        internal IsolatedStorageDirectory(string path, IsolatedStorageFile store)
            : base(path)
        {
            this.store = store;
        }
        
        public override bool IsDirectory
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get
            {
                // The name is the last non-empty path segment, so both "docs\img" and "docs\img\"
                // yield "img".
                return GetDirectoryName(FullName);
            }
        }

        public override bool IsReadPermission
        {
            get
            {
                return true;
            }
        }

        public override bool IsWritePermission
        {
            get
            {
                return true;
            }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        public override bool Delete(out string errString)
        {
            errString = null;

            // Any exception from the store, such as one for a directory that still has contents,
            // becomes its text in errString and a false result.
            try
            {
                store.DeleteDirectory ( this.FullName );
            }
            catch ( Exception e )
            {
                errString = e.ToString();
                return false;
            }

            return true;
        }

        public override IAspenNode Rename(string newPath, out string errString)
        {
            errString = new NotImplementedException().ToString();

            return null;
        }

        public List<IAspenNode> GetFileSystemEntries(out string errString)
        {
            errString = null;
            List<IAspenNode> list = null;
            // On failure the list stays null and errString holds the exception text, so callers
            // need to check both.
            try
            {
                list = IsolatedStorageFileSystem.GetFileList ( this.store, this.FullName, false );
            }
            catch ( Exception e )
            {
                errString = e.ToString();
            }

            return list;
        }
    }
}
