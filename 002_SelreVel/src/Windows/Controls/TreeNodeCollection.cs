using SelreVel.Collections.ObjectModel;

namespace SelreVel.Windows.Controls
{
	///<summary>
	/// Infrastructure for TreeNodes
	///</summary>
	public class TreeNodeCollection : ObservableKeyedCollection<string, TreeNode>
    {
        /// <summary>
        /// This is null for collections made with the public constructor, so nodes inserted there
        /// get a null Parent.
        /// </summary>
        private TreeNode parent;

        public TreeNodeCollection()
        {
        }

        internal TreeNodeCollection(TreeNode parent)
        {
            this.parent = parent;
        }

        public virtual TreeNode Add(string text)
        {
            TreeNode treeNode = new TreeNode(text);            
			// Adding a second node with the same text throws, because the text is the key.
			Add (treeNode);
			return treeNode;
        }

		///<summary>
		/// Element keys
		///</summary>
        protected override string GetKeyForItem(TreeNode item)
        {
            // Keys come from Name, which must be unique within one collection.
            return item.Name;
        }

		///<summary>
		/// Clear items and set parent reference
		///</summary>
		protected override void ClearItems()
		{
			// Parents are unlinked before the base clear, while the items can still be enumerated.
			foreach ( var node in this )
			{
				node.Parent = null;
			}

			base.ClearItems();
		}

		///<summary>
		/// Insert item and set parent reference
		///</summary>
		protected override void InsertItem(int index, TreeNode item)
		{
			item.Parent = parent;
			base.InsertItem(index, item);
		}

		///<summary>
		/// Remove item and unset parent reference
		///</summary>
		protected override void RemoveItem(int index)
		{
			// The item is read before removal, because the index is invalid afterwards.
			this[index].Parent = null;
			base.RemoveItem(index);
		}
		
		///<summary>
		/// Set item and reset parent references
		///</summary>
		protected override void SetItem(int index, TreeNode item)
		{
			// The old item is unlinked first, then the new item is linked to this parent.
			this[index].Parent = null;
			item.Parent = parent;
			base.SetItem(index, item);
		}
    }
}
