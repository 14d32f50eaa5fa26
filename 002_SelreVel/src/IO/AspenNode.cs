using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SelreVel.IO
{
    ///<summary>
    /// Remote node abstraction for the Aspen file system
    ///</summary>
    public abstract class AspenNode : IAspenNode
    {
        private string path;

		public virtual string Extension
		{
			get
			{
				// Returns the extension including the dot, an empty string when there is none, and
				// null for a null path.
				return System.IO.Path.GetExtension ( path );
			}
		}

		///<summary>
		/// Full Aspen node path
		///</summary>
		public string FullName 
		{ 
			get
			{
				return path;
			}
		   
			// Subclasses may re-point the node, for example after a rename.
			protected set 
			{ 
				path = value;
			}
		}

		///<summary>
		/// True if node is a directory (container), false if file
		///</summary>
		public virtual bool IsDirectory
		{
			get
			{
                // Defaults to file; directory subclasses override this.
                return false;
			}
		}

		///<summary>
		/// True of process has read permission for node
		///</summary>
		public abstract bool IsReadPermission { get; }

		///<summary>
		/// True of process has write permission for node
		///</summary>
		public abstract bool IsWritePermission { get; }

		///<summary>
		/// A human-readible description of the node
		///</summary>
		public abstract string Description { get; }

		///<summary>
		/// Node name
		///</summary>
		public abstract string Name { get; }


		///<summary>
		/// Helper method to get the last name segment of an Aspen path
		///</summary>
        public static string GetDirectoryName(string path)
        {
            // For a null path, or one made only of separators, the method returns null.
            if ( path != null )
            {
                char[] delims = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
                // Trailing and repeated separators are ignored; for example "a/b/" gives "b".
                string[] parts = path.Split ( delims, StringSplitOptions.RemoveEmptyEntries );
                if ( parts.Length > 0 )
                {
                    return parts[parts.Length - 1];
                }
            }

            return null;
        }
	


        ///<summary>
        /// Create an Aspen Node given a full path
        ///</summary>
        protected AspenNode(string path)
        {
            this.path = path;
        }


        ///<summary>
        /// Delete this node
        ///</summary>
        public abstract bool Delete(out string errString);

        ///<summary>
        /// Rename this node
        ///</summary>
        public abstract IAspenNode Rename(string newPath, out string errString);
        

        ///<summary>
        /// Serialize method to help subclasses for CE serialization 
        ///</summary>
        protected static void SerializeObject(Stream stream, object obj)
        {
            // The serializer uses the runtime type, so subclass data members are written.
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
            serializer.WriteObject(stream, obj);
        }

        ///<summary>
        /// Deserialization method to help subclasses for CE serialization 
        ///</summary>
        protected static object DeserializeObject(Stream stream, Type type)
        {
            // The caller must pass the same type that was serialized.
            DataContractSerializer serializer = new DataContractSerializer(type);
            object obj = serializer.ReadObject(stream);            
            return obj;
        }
    }
}
