using System;
using System.Xml;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	/// <summary> 
	/// A class to hold a value for a Property Node in the Property Nodes Tab Page
	/// </summary>
	internal class GridValue
	{
		private IPropertyType mPropertyType;
		
		private object	 value;		//the value, when the Property is single valued or qualitative
		private double	 minValue;	//the minimum value, when the Property is a Range
		private double	 maxValue;	//the maximum value, when the Property is a Range
		
		private int      mMolID;       //for easier edit experience
		private bool	 hasValue;					//set to true if the cell is not empty
		private bool	 saved = true;				//set to false if the cell has unsaved data

		#region Constructor
		/// <summary> Common set up for all constructors </summary>
		public GridValue(IPropertyType propertyType)
		{
			mPropertyType = propertyType;
			hasValue = false;
		}
		#endregion

		internal IPropertyType PropertyType
		{
			get {return mPropertyType;}
		}

		public bool Saved
		{
			get { return saved;}
			set { saved = value;}
		}

		public int MolID
		{
			get { return mMolID;}
			set { mMolID = value;}
		}

		/// <summary>
		/// Only a cell that had a value is marked unsaved, so clearing an empty cell leaves Saved
		/// untouched.
		/// </summary>
		public void Clear()
		{
			if (hasValue)
			{
				hasValue = false;
				minValue = 0;
				maxValue = 0;
				value = null;
				saved = false;
			}
		}

		public bool HasValue
		{
			get { return hasValue;}
		}

		public object Value
		{
			get {return value;}
			set 
			{
                //was a pain to create a change detector so used this when cell editor changes the value due to
                //order that changes are recieved ie a datagridtiprovider value to a string and another edit with text starts it up to become a datgridtiprovider again
                //checking for empty strings because passing empty values to RLFA causes problems
                if (this.value == null && value == null)
                    return;
                // An empty string on a cell with no value is ignored, so committing blank text
                // does not give the cell a value.
                if (this.value == null && value is string && ((string)value).Length == 0)
                    return;
                // Only a real change marks the cell unsaved. Assigning null drops the object but
                // leaves HasValue as it was.
                if (this.value == null || value == null || !this.value.Equals(value))
                {
                    this.value = value;
                    saved = false;
                    if (value != null)
                        hasValue = true;
                }
            }
		}

		public double MinValue
		{
			get {return minValue;}
			set 
			{	
				// The first assignment always counts, even when it equals the stored 0, so setting
				// 0 on an empty cell still gives it a value.
				if ((minValue != value) || !hasValue)
				{
					minValue = value;
					saved = false;
					hasValue = true; 
				}
			}
		}

		public double MaxValue
		{
			get {return maxValue;}
			set 
			{
				if(!hasValue||(maxValue != value))
				{
					maxValue = value;
					saved = false;
					hasValue = true; 
				}
			}
		}

		public bool BooleanValue
		{
			get 
			{
				if (Value is bool)
					return (bool)Value;
				else if (Value == null)
					return false;
				else
					return XmlUtils.XmlBoolean((Value.ToString())); 
			}
			set 
			{
				if (!hasValue || BooleanValue != value)
				{
					// Goes through Value, so the change also marks the cell unsaved.
					Value = value;
					hasValue = true;
				}
			}
		}

		public virtual string PropertyUnits
		{
			get {return "";}
		}

		protected virtual string NodeName
		{
			get { return "gridValue";}
		}

		public virtual XmlElement AppendData(XmlElement rootNode)
		{
			XmlElement gridValueNode = rootNode.OwnerDocument.CreateElement(NodeName);
			rootNode.AppendChild(gridValueNode);
			// An empty cell still produces its element, only without value data.
			if (hasValue)
				PropertyType.AppendValue(gridValueNode, this);
			return gridValueNode;
		}


		internal void ConvertToValue(IPropertyType propertyType, object newValue)
		{
			mPropertyType = propertyType;
			propertyType.UpdateCellValue(this, newValue);
		}

		protected void SetPropertyType(IPropertyType propertyType)
		{
			mPropertyType = propertyType;
		}
	}
}
