/*
 * Runs a tree of XML script commands against any object and resolves slash-separated paths to
 * controllers for related objects. Run executes each child element through Execute inside a push
 * and pop of the controller's window stack, recording exceptions as errors so later commands still
 * run. Execute dispatches on the element name. "control" and "object" resolve a path, and the
 * resulting controller's Run handles the nested commands. The other commands log, describe,
 * assert, time, send keys, import scripts or invoke members of Target.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

using LanveTec.ENController.Utilities;
using LanveTec.ENController.Provider;

namespace LanveTec.ENController.UI
{
	/// <summary> 
	/// A class to control 
	/// </summary>
	internal class ObjectController
	{
		#region Class Data
		private Controller controller;
		private object target;
        #endregion

        #region Constructor
        public ObjectController(Controller controller, Object target)
        {
			this.controller = controller;
			this.target = target;
		}

		public Controller Controller
		{
			get
			{
				return controller;
			}
		}


		public object Target
		{
			get
			{
				return target;
			}
		}

        #endregion

        #region Split Node
        /// <summary>
        /// Splits at the first unescaped separator, returning one element when there is none. A
        /// single backslash escapes the separator, is removed, and the search continues. A double
        /// backslash loses one backslash, and the split happens there. Example: "a\/b/c" gives
        /// {"a/b","c"}, and "a\\/b" gives {"a\","b"}.
        /// </summary>
        internal string[] SplitFirstNode(string s, char separator)
		{
			int index = s.IndexOf(separator);
			while (index > 0 && s[index-1] == '\\')
			{
				if (index == 1 || s[index-2] != '\\')
				{
					s = s.Substring(0, index-1) + s.Substring(index);
					index = s.IndexOf(separator, index);
				}
				else
				{
					s = s.Substring(0, index-1) + s.Substring(index);
                    index--;
					break;
				}
			}
			if (index < 0)
				return new string[] {s};
			else
				return new string[]	{s.Substring(0, index), s.Substring(index+1)};
		}

		internal string[] SplitFirstNode(string s)
		{
			return SplitFirstNode(s, '/');
		}
        #endregion

        #region Run
        internal void Run(XmlElement commandElement)
		{
			// SelectNodes("*") returns only child elements, so text and comments in the script are
			// skipped.
			foreach (XmlElement e in commandElement.SelectNodes("*"))
			{
				try
				{
                    // Elements for which IsWindowStackElement is true are not executed by this
                    // loop.
                    if(!Controller.IsWindowStackElement(e))
                    { 
					    Controller.PushWindowStack(e);
					    // The try/finally pops even when Execute throws, keeping the window stack
					    // balanced.
					    try
					    {
						    Execute(e);
					    }
					    finally
					    {
						    Controller.PopWindowStack();
					    }
                    }
				}
				catch(Exception ex)
				{
					// The error is recorded against the failing element, and the loop moves on to
					// the next sibling.
					controller.AppendError(ex, e);
				}
			}
		}
        #endregion

        #region InvokeMethod
        /// <summary>
        /// Calls the first public instance method with the given name that takes no parameters.
        /// Overloads with parameters are ignored, and no match throws.
        /// </summary>
        private void InvokeMethod(XmlElement commandElement)
		{
			BindingFlags bindingFlags = 
				BindingFlags.Instance |
				BindingFlags.Public |
				BindingFlags.FlattenHierarchy;
			string name = commandElement.GetAttribute("name");
			if (name.Length == 0)
				throw new ArgumentException(string.Format("no method name is specified for an invoke command associated with {0}", Text));

			MethodInfo[] methodInfos = Target.GetType().GetMethods(bindingFlags);
			foreach (MethodInfo methodInfo in methodInfos)
			{
				if (methodInfo.Name == name && methodInfo.GetParameters().Length == 0)
				{
					methodInfo.Invoke(Target, null);
					return;
				}
			}
			throw new ArgumentException(string.Format("the method {0} is not recognized for {1}", name, Text));
		}
        #endregion

        #region TryGetPropertyController
        public virtual bool TryGetPropertyController(string s, out ObjectController targetController)
		{
			if (s.StartsWith("@"))
			{
				string path = s.Substring(1);
                BindingFlags bindingFlags =
                    BindingFlags.Instance |
                    BindingFlags.Public |
                    BindingFlags.FlattenHierarchy;
                if (path.Contains("["))
				{
					string[] s2 = SplitFirstNode(path, '[');
					if (s2.Length > 1)
					{
						s2[1] = s2[1].TrimEnd(new char[]{']'});
						PropertyInfo collectionProperty = Target.GetType().GetProperty(s2[0], bindingFlags);
						if (collectionProperty != null)
						{
							object collection = collectionProperty.GetValue(Target, null);
							PropertyInfo[] collectionProperties = collection.GetType().GetProperties(bindingFlags);

							object[] indexArguments = new object[1];
							int i;
							if (int.TryParse(s2[1], out i))
								indexArguments[0] = i;
							else
								indexArguments[0] = s2[1];

							foreach (PropertyInfo indexer in collectionProperties)
							{
								// The indexer's parameter type must equal the argument's type
								// exactly. For example, "@Rows[2]" needs an int indexer; otherwise
								// the Item method search below is tried.
								if (indexer.Name == "Item" && indexer.GetIndexParameters().Length == 1
									&& indexer.GetIndexParameters()[0].ParameterType == indexArguments[0].GetType())
								{
									object item;
									try
									{
										item = indexer.GetValue(collection, indexArguments);
									}
									catch (Exception)
									{
                                        throw new ResolveException(string.Format("the index {0} is not valid for the collection {1}", s2[1], s2[0]));
									}
									// The new controller is keyed by the path without "@", index
									// included.
									targetController = Controller.GetController(path, item, this);
									return true;
								}
							}
							foreach (MethodInfo method in collection.GetType().GetMethods(bindingFlags))
							{
								// Any one-parameter method named Item is accepted without a type
								// check, so Invoke must accept or convert the argument.
								if (method.Name == "Item" && method.GetParameters().Length == 1)
								{
									object item;
									try
                                    {
                                        //bug in MethodInfo.Invoke does not like convert an object of type Int32 to Int16
                                        if (method.GetParameters()[0].ParameterType == typeof(Int16))
                                        {
                                            // A value outside the Int16 range or a non-numeric key
                                            // throws here, which is reported as an invalid index.
                                            indexArguments[0] = Convert.ToInt16(indexArguments[0]);
                                        }
										item = method.Invoke(collection, indexArguments);
									}
									catch (Exception)
									{
                                        throw new ResolveException(string.Format("the index {0} is not valid for the collection {1}", s2[1], s2[0]));
									}
									targetController = Controller.GetController(path, item, this);
									return true;
								}
							}
						}
					}
				}
				else
				{
					PropertyInfo property = Target.GetType().GetProperty(path, bindingFlags);
					if (property != null)
					{
						object value = property.GetValue(Target, null);
						targetController = Controller.GetController(path, value, this);
						return true;
					}
				}
				// Reached when the property is missing or no indexer or Item method fits. Resolve
				// then reports the path as unresolvable.
				targetController = null;
				return false;
			}
			else
			{
				targetController = null;
				return false;
			}
		}
        #endregion

        #region Resolve
        public virtual ObjectController Resolve(string path)
		{
			string[] s = SplitFirstNode(path);
			ObjectController x;
			if (TryGetPropertyController(s[0], out x))
				if (s.Length == 1)
					return x;
				else
					return x.Resolve(s[1]);
			else
                throw new ResolveException(string.Format("the path \"{0}\" can not be resolved from {1}", path, Text));
		}

        #endregion

        #region Execute

        /// <summary>
        /// Unrecognised element names throw, and Run records that as an error for the element.
        /// </summary>
        public virtual void Execute(XmlElement commandElement)
		{
            switch (commandElement.LocalName)
			{
				case "control":
				case "object":
                    if (!commandElement.HasAttribute("path"))
						throw new ArgumentException("path property is not specified", "commandElement");
					string path = commandElement.GetAttribute("path");
					ObjectController o;
					try
						{ o = Resolve(path); }
					catch (Exception e)
						{ throw Controller.Propagate(string.Format("while resolving path \"{0}\", {1}", path, e.Message), e); }
					// The nested commands of "control" or "object" run against the resolved
					// object, not this one.
					o.Run(commandElement);
					break;
				case "log":
                    // The log element applies only to the nested commands and is popped even if
                    // one throws.
                    controller.PushLogElement(commandElement);
					try
						{ Run(commandElement); }
					finally
						{ controller.PopLogElement(); }
					break;
				case "describe":
					Describe(commandElement);
					break;
				case "assert":
					Assert(commandElement);
					break;
				case "timestamp":
					Timestamp(commandElement);
					break;
				case "resetTimestamp":
					ResetTimestamp(commandElement);
					break;

				case "send":
					// When both attributes are present, "keys" wins. Both branches first activate
					// the first open form.
					if (commandElement.HasAttribute("keys"))			//immediate send
					{
						Application.OpenForms[0].Activate();
						SendKeys.Send(commandElement.GetAttribute("keys"));
					}
					else if (commandElement.HasAttribute("wait"))		//is there a reason to wait?
					{
						Application.OpenForms[0].Activate();
						SendKeys.SendWait(commandElement.GetAttribute("wait"));
					}
					else
						throw new ArgumentException(string.Format("the command send has no keys nor wait attribute", commandElement.LocalName));
					break;

				case "script":
					Run(commandElement);
					break;

				case "import":
					if (commandElement.HasAttribute("path"))
					{
						// While the imported script runs, the script directory becomes the folder
						// of the imported file, so nested imports are relative to it. For example,
						// "sub/steps" from directory D gets ".xml" and loads D/sub/steps.xml with
						// D/sub as the script directory. The finally block restores both
						// directories.
						string scriptDirectory = controller.ScriptDirectory;
						string currentDirectory = Directory.GetCurrentDirectory();
						string s = commandElement.GetAttribute("path");
						if (!Path.HasExtension(s))
							s = Path.ChangeExtension(s, "xml");
						try
						{
							Directory.SetCurrentDirectory(controller.ScriptDirectory);
							controller.ScriptDirectory = Path.GetDirectoryName(Path.GetFullPath(s));
							Directory.SetCurrentDirectory(controller.ScriptDirectory);
							XmlDocument d = new XmlDocument();
							// With no resolver, the loader does not fetch external DTDs or
							// entities.
							d.XmlResolver = null;
							d.Load(Path.Combine(controller.ScriptDirectory, Path.GetFileName(s)));
							Run(d.DocumentElement);
						}
						finally
						{
							Directory.SetCurrentDirectory(currentDirectory);
							controller.ScriptDirectory = scriptDirectory;
						}
					}
					break;


				// "window" elements are accepted and do nothing here.
				case "window":
					break;

				// All three dialog commands hand their element to SetMessageBoxElement.
				case "messageBox":
					controller.SetMessageBoxElement(commandElement);
					break;
				case "fileDialog":
					controller.SetMessageBoxElement(commandElement);
					break;
				case "statusDialog":
					controller.SetMessageBoxElement(commandElement);
					break;

				case "invokeMethod":
					InvokeMethod(commandElement);
					break;

				case "invoke":
					if (Target is IInvokeProvider)
					{
                        ((IInvokeProvider)Target).Invoke();
						// DoEvents processes pending messages so the UI reacts to the invocation
						// before the next command runs.
						Application.DoEvents();
						break;
					}
					else
						throw new InvalidOperationException(string.Format("the class \"{0}\" does not implement the IInvokeProvider interface, so it can not execute the invoke command", Target.GetType().FullName));

				case "setValue":
					if (Target is IValueProvider)
					{
						((IValueProvider)Target).SetValue(commandElement.InnerText);
						break;
					}
					else
						throw new InvalidOperationException(string.Format("the class \"{0}\" does not implement the IValueProvider interface, so it can not execute the setValue command", Target.GetType().FullName));

				case "doEvents":
					Application.DoEvents();
					break;

				default :
					throw new ArgumentException(string.Format("the command \"{0}\" is not recognized", commandElement.LocalName));
			}
		}

        #endregion

        #region ImplementsType

        /// <summary>
        /// Compares only the simple name, walking base classes up to object. Interfaces are not
        /// checked.
        /// </summary>
        protected bool ImplementsType(string s, Type t)
		{
			while (t != null)
			{
				if (t.Name == s)
					return true;
				t = t.BaseType;
			}
			return false;
		}
        #endregion

        #region Describe
        /// <summary>
        /// Builds the description in a separate document and passes it to Controller.AppendElement,
        /// copying the id when present.
        /// </summary>
        private void Describe(XmlElement commandElement)
		{
			XmlDocument d = new XmlDocument();
			XmlElement e = d.CreateElement("describe");
			if (commandElement.HasAttribute("id"))
				e.SetAttribute("id", commandElement.GetAttribute("id"));
			AppendDescription(e);
			this.Controller.AppendElement(e);
		}

		/// <summary>
		/// Lists every public instance property by name and type, then the commands every object
		/// accepts, and "invoke" only when Target implements IInvokeProvider. Subclasses call this
		/// first and then add their own elements.
		/// </summary>
		public virtual void AppendDescription(XmlElement describeElement)
		{
			XmlDocument d = describeElement.OwnerDocument;
			BindingFlags bindingFlags = 
				BindingFlags.Instance |
				BindingFlags.Public |
				BindingFlags.FlattenHierarchy;
			PropertyInfo[] propertyInfos = Target.GetType().GetProperties(bindingFlags);
			foreach (PropertyInfo propertyInfo in propertyInfos)
			{
				XmlElement e = d.CreateElement("property");
				e.SetAttribute("name", propertyInfo.Name);
				e.SetAttribute("type", propertyInfo.PropertyType.Name);
				describeElement.AppendChild(e);
			}
			XmlElement f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			f.SetAttribute("name", "object");
			f.SetAttribute("description", "Sets the current object to the object resolved from this according to the specified path.");
			XmlElement g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "path");
			g.SetAttribute("description", "The path to resolve from the current object");
			f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			f.SetAttribute("name", "log");
			f.SetAttribute("description", "Pushes the specified file onto the log stack for any commands within this element.");
			g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "file");
			g.SetAttribute("description", "The path to the file that contains a log");
			f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			f.SetAttribute("name", "describe");
			f.SetAttribute("description", "Appends a description of the current object into the current log.");
			g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "id");
			g.SetAttribute("description", "A unique identifier associated with this description.");
			f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			f.SetAttribute("name", "assert");
			f.SetAttribute("description", "Appends an assert element with the text pass or fail based on the value described in the text of this command element.");
			g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "id");
			g.SetAttribute("description", "A unique identifier associated with this assert.");
			f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			f.SetAttribute("name", "send");
			f.SetAttribute("description", "Sends the specified keys to the frontmost application (using System.Windows.Forms.SendKeys).");
			g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "keys");
			g.SetAttribute("description", "The keys to send immediately to the application.");
			g = (XmlElement)f.AppendChild(d.CreateElement("attribute"));
			g.SetAttribute("name", "wait");
			g.SetAttribute("description", "The keys to send to the application, waiting for them to be processed.");
			if (Target is IInvokeProvider)
			{
				f = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
				f.SetAttribute("name", "invoke");
				f.SetAttribute("description", "Sends a request to activate a control and initiate its single, unambiguous action.");
			}
		}
		#endregion
        #region Assert
        /// <summary>
        /// Evaluates the inner text as a boolean formula with this controller as context. No value
        /// or false logs "fail", and true logs "pass". Evaluation errors, whether returned or
        /// thrown, go to AppendError, and no assert element is logged. The id is set even when
        /// empty.
        /// </summary>
        private void Assert(XmlElement commandElement)
		{
			XmlDocument d = new XmlDocument();
			XmlElement e = d.CreateElement(commandElement.LocalName);
			e.SetAttribute("id", commandElement.GetAttribute("id"));
			try
			{
				Formula f = new Formula(controller, commandElement.InnerText);
				FormulaValue v = new FormulaValue(new BooleanPropertyType());
				v.EvaluateTokenTreeLayer(f.TokenTree, this, this, controller);
				if (v.Exception != null)
				{
					controller.AppendError(v.Exception, commandElement.GetAttribute("id"));
				}
				else
				{
					if (!v.HasValue)
						e.InnerText = "fail";
					else if (!v.BooleanValue)
						e.InnerText = "fail";
					else
						e.InnerText = "pass";
					controller.WriteLog(e);
				}
			}
			catch (Exception ex)
				{ controller.AppendError(ex, commandElement.GetAttribute("id")); }
		}
        #endregion

        #region Timestamp
        private void Timestamp(XmlElement commandElement)
		{
			XmlDocument d = new XmlDocument();
			XmlElement e = d.CreateElement(commandElement.LocalName);
			if (commandElement.HasAttribute("id"))
				e.SetAttribute("id", commandElement.GetAttribute("id"));
			// Seconds since Controller.StartTime, with at least five integer digits and four
			// decimals. For example, 83.5 seconds gives "00083.5000".
			TimeSpan t = DateTime.Now.Subtract(Controller.StartTime);
			e.InnerText = t.TotalSeconds.ToString("00000.0000");
            Controller.WriteLog(e);
		}
        #endregion

        #region ResetTimeStamp
        private void ResetTimestamp(XmlElement commandElement)
		{
			XmlDocument d = new XmlDocument();
			XmlElement e = d.CreateElement(commandElement.LocalName);
			if (commandElement.HasAttribute("id"))
				e.SetAttribute("id", commandElement.GetAttribute("id"));
            // Logged before the reset, so the entry marks where the new timing starts.
            Controller.WriteLog(e);
			Controller.ResetStartTime();
		}
        #endregion
 
        #region Text
        /// <summary>
        /// Appears in error messages. ControlController overrides it with the control's Text.
        /// </summary>
        public virtual string Text
		{
			get { return Target.ToString(); }
		}
		#endregion
	}
}
