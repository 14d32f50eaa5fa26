/*
 * A tree node model: each node owns a child collection created with a back reference to itself, so
 * nodes added to it get this node as Parent. IsExpanded and IsSelected are dependency properties
 * that bindings can follow, while Name, Text and Tag are plain fields.
 */
using System.Windows;

namespace SelreVel.Windows.Controls
{
    ///<summary>
    /// Additional infrastructure for TreeView, modeled after Silverlight's TreeViewItem.
    ///</summary>
    public class TreeNode : DependencyObject
    {
        private TreeNodeCollection nodes;
        private TreeNode parent;
        private string name;
        private string text;
        private object tag;

        public static readonly DependencyProperty IsExpandedProperty;
        public static readonly DependencyProperty IsSelectedProperty;

        static TreeNode()
        {
            // Registered without metadata, so both default to false.
            IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeNode), null);
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeNode), null);
        }

        /// <summary>
        /// A single argument is used as both name and display text.
        /// </summary>
        public TreeNode ( string text )
            : this ( text, text )
        {
        }

        public TreeNode(string name, string text)
        {
            this.nodes = new TreeNodeCollection(this);
            this.name = name;
            this.text = text;
        }

        public bool IsExpanded
        {
            get { return ( bool ) GetValue( IsExpandedProperty ); }
            set { SetValue ( IsExpandedProperty, value ); }
        }

        public bool IsSelected {
            get { return ( bool ) GetValue( IsSelectedProperty ); }
            set { SetValue ( IsSelectedProperty, value ); }
        }

        /// <summary>
        /// Name is the key TreeNodeCollection indexes children by.
        /// </summary>
        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Text {
            get { return text; }
            set { text = value; }
        }

        public object Tag {
            get { return tag;}
            set { tag = value;}
        }

        public TreeNodeCollection Nodes {
            get { return nodes; }
        }

        public TreeNode Parent {
            get { return parent; }
            // Only code in this assembly, such as TreeNodeCollection, sets Parent; it is assigned
            // on insert and cleared on removal.
            internal set { parent = value; }
        }
    }
}
