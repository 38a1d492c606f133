/*
 * Exposes a TreeNode to XML commands. Resolve first tries a property controller for the leading
 * path segment, then a direct child node through TryResolve, and throws ResolveException when
 * neither matches. The found node is wrapped through the owning Controller, and the rest of the
 * path is resolved from that wrapper. Execute drives selection, expanding, collapsing and label
 * editing, and AppendDescription lists the direct children and then the five commands.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for TreeNodeController.
	/// </summary>
	class TreeNodeController : ObjectController
	{
		public TreeNodeController(Controller controller, TreeNode treeNode) : base(controller,treeNode)
		{
		}

		/// <summary>
		/// Only direct children are searched, so a deeper node needs one path segment for each
		/// level.
		/// </summary>
		private TreeNodeCollection TargetNodes
		{
			get
			{
				return ((TreeNode)this.Target).Nodes;
			}
		}

		/// <summary>
		/// Tries an exact child Text first, then "Type[text]", then a bare "TreeNode" meaning the
		/// first child. For example, "TreeNode[Root]" matches a child of type TreeNode whose text
		/// is "Root". On duplicates, the first in collection order wins.
		/// </summary>
		private bool TryResolve(String s,out TreeNode e)
		{
			foreach(TreeNode childNode in this.TargetNodes)
			{
				if(childNode.Text == s)
				{
					e = childNode;
					return true;
				}
			}

			// A trailing ']' is removed only when the split yields exactly two parts.
			if(s.Contains("["))
			{
				string[] stringParts = SplitFirstNode(s,'[');
				if(stringParts.Length == 2 && stringParts[1].EndsWith("]"))
				{
					stringParts[1] = stringParts[1].Substring(0,stringParts[1].Length - 1);
				}

				foreach(TreeNode childNode in this.TargetNodes)
				{
					// The runtime type name must match exactly, so a TreeNode subclass does not
					// match "TreeNode[...]".
					if(stringParts[0] == childNode.GetType().Name
						&& stringParts[1] == childNode.Text)
					{
						e = childNode;
						return true;
					}
				}
			}
			else if(s == "TreeNode")
			{
				// The bare "TreeNode" form fails when the node has no children.
				if(this.TargetNodes.Count > 0)
				{
					e = this.TargetNodes[0];
					return true;
				}
			}

			e = null;
			return false;
		}

		public override ObjectController Resolve(string path)
		{
			string[] pathParts = SplitFirstNode(path);

			ObjectController pc;
			// Properties are checked before children, so a child whose text equals a property name
			// cannot be reached by its text alone.
			if(TryGetPropertyController(pathParts[0], out pc))
			{
				if(pathParts.Length == 1)
					return pc;
				else
					return pc.Resolve(pathParts[1]);
			}

			TreeNode e;
			// Unlike the list view controller, this method throws instead of falling back to the
			// base Resolve.
			if(!TryResolve(pathParts[0], out e))
				throw new ResolveException(String.Format("the path \"{0}\" can not be resolved from {1}",path,this.Text));

			ObjectController childController = this.Controller.GetController(pathParts[0], e, this);

			if(pathParts.Length == 1)
				return childController;
			else
				return childController.Resolve(pathParts[1]);
		}
		
		public override void Execute(XmlElement e)
		{
			switch(e.Name)
			{
				case "select":
				{
					((TreeNode)this.Target).TreeView.SelectedNode = (TreeNode)this.Target;
					return;
				}

				case "expand":
				{
					((TreeNode)this.Target).Expand();
					return;
				}

				case "collapse":
				{
					((TreeNode)this.Target).Collapse();
					return;
				}

				case "beginEdit":
				{
					((TreeNode)this.Target).BeginEdit();
					return;
				}

				case "endEdit":
				{
					((TreeNode)this.Target).EndEdit(false);
					return;
				}
			}

			
			base.Execute(e);
		}

		public override void AppendDescription(System.Xml.XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument ownerDoc = describeElement.OwnerDocument;

			XmlElement childElement;
			// One "element" entry for each direct child, with its runtime type name and text.
			foreach(TreeNode childNode in this.TargetNodes)
			{
				childElement = ownerDoc.CreateElement("element");
				childElement.SetAttribute("type",childNode.GetType().Name);
				childElement.SetAttribute("text",childNode.Text);
				describeElement.AppendChild(childElement);
			}

			XmlElement commandElement;
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","select");
			commandElement.SetAttribute("description","Selects the current TreeNode object.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","expand");
			commandElement.SetAttribute("description","Expands the current TreeNode object.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","collapse");
			commandElement.SetAttribute("description","Collapses the current TreeNode object.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","beginEdit");
			commandElement.SetAttribute("description","Begins editing the text in the current TreeNode object.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","endEdit");
			commandElement.SetAttribute("description","Ends editing the text in the current TreeNode object.");
		}
	
	} // end TreeNodeController class
} // end namespace
