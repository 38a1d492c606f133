/*
 * Exposes a Windows Forms TreeView to path lookup and to the description document. Resolve first
 * tries a named property controller and then a top-level node matched by TryResolve, handing any
 * rest of the path to the controller it found. AppendDescription lists each top-level node with
 * its type name and text.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// A controller for a .NET TreeView.
	/// </summary>
	internal class TreeViewController : ControlController
	{
		public TreeViewController(Controller controller, TreeView treeView)
			: base(controller, treeView)
		{
		}

		private TreeNodeCollection TargetNodes
		{
			get
			{
				return ((TreeView)Target).Nodes;
			}
		}

		/// <summary>
		/// Looks only at the tree's top-level nodes. An exact text match wins, then a form with the
		/// node's type name and its text in brackets, then the bare word TreeNode, which means the
		/// first node if the tree has any.
		/// </summary>
		private bool TryResolve(string s, out TreeNode node)
		{
			foreach (TreeNode subNode in TargetNodes)
			{
				if (subNode.Text == s)
				{
					node = subNode;
					return true;
				}
			}
			if (s.Contains("["))
			{
				string[] identifierElements = SplitFirstNode(s, '[');
				if (identifierElements.Length == 2 && identifierElements[1].EndsWith("]"))
				{
					// Drops the closing bracket so that the inner part compares with the node
					// text.
					identifierElements[1] = identifierElements[1].Substring(0, identifierElements[1].Length - 1);
				}

				foreach (TreeNode subNode in TargetNodes)
				{

					if (identifierElements[0] == subNode.GetType().Name
						&& identifierElements[1] == subNode.Text)
					{
						node = subNode;
						return true;
					}
				}
			}
			else if (s == "TreeNode")
			{
				if (TargetNodes.Count > 0)
				{
					node = TargetNodes[0];
					return true;
				}
			}
			node = null;
			return false;
		}

		public override ObjectController Resolve(
			string path)
		{
			string[] identifierElements = SplitFirstNode(path);
			ObjectController propertyController;
			
			// Property names take precedence over node texts. A node whose text equals a
			// resolvable property name can then be reached only through the bracketed form.
			if (TryGetPropertyController(identifierElements[0],
				out propertyController))
			{
				if (identifierElements.Length == 1)
				{
					return propertyController;
				}
				else
				{
					return propertyController.Resolve(identifierElements[1]);
				}
			}
			else if (TryResolve(identifierElements[0], 
				out TreeNode node))
			{
				// The controller for the node comes from the shared Controller, with this
				// controller passed along.
				ObjectController controller = this.Controller.GetController(
					identifierElements[0], node, this);
				if (identifierElements.Length == 1)
				{
					return controller;
				}
				else
				{
					return controller.Resolve(identifierElements[1]);
				}
			}
			// An identifier that matches neither a property nor a node throws instead of returning
			// null.
			throw new ResolveException(string.Format(
				"the identifier \"{0}\" can not be resolved from {1}",
				identifierElements[0], Text));
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument controllerDescription = describeElement.OwnerDocument;
			XmlElement element;
			// Only top-level nodes are described, one element each with its type name and text.
			foreach (TreeNode node in TargetNodes)
			{
				element = controllerDescription.CreateElement("element");
				element.SetAttribute("type", node.GetType().Name);
				element.SetAttribute("text", node.Text);
				describeElement.AppendChild(element);
			}
		}
	}
}
