/*
 * Exception raised when a path or node cannot be resolved. The (toType, whoseNode) constructor
 * builds its message from the type name and the node's Name.
 */
using System;
using System.Xml;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	[Serializable]
	internal class ResolveException : Exception
	{
		internal ResolveException()
		{
		}

		internal ResolveException(string message)
			: base(message)
		{
		}

		internal ResolveException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		internal ResolveException(string toType, XmlNode whoseNode)
			: this(string.Format("the type \"{0}\" cannot be resolved with the specified {1} node", toType, whoseNode.Name))
		{
		}
	}
}
