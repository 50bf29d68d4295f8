using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// The property specs of a property bag, in the order they are added.
	/// </summary>
	public class PropertySpecCollection : IEnumerable
	{
		private readonly List<PropertySpec> innerList = new List<PropertySpec>();

		public int Count => innerList.Count;

		public PropertySpec this[int index] => innerList[index];

		public int Add(PropertySpec value)
		{
			innerList.Add(value);
			return innerList.Count - 1;
		}

		public void Clear() => innerList.Clear();

		/// <returns>Index of the first spec with that name, or -1.</returns>
		public int IndexOf(string sName) => innerList.FindIndex(spec => spec.Name == sName);

		public IEnumerator GetEnumerator() => innerList.GetEnumerator();
	}

	/// <summary>
	/// An object whose properties, as the property grid sees them, are the property specs it holds.
	/// Values are asked for and handed over through the GetValue and SetValue events.
	/// </summary>
	public class PropertyBag : ICustomTypeDescriptor
	{
		/// <summary>Shows one property spec to the property grid.</summary>
		private class PropertySpecDescriptor : PropertyDescriptor
		{
			private readonly PropertyBag bag;
			private readonly PropertySpec item;

			public PropertySpecDescriptor(PropertySpec item, PropertyBag bag, string sName, Attribute[] attrs)
				: base(sName, attrs)
			{
				this.bag = bag;
				this.item = item;
			}

			public override Type ComponentType => bag.GetType();
			public override bool IsReadOnly => Attributes.Matches(ReadOnlyAttribute.Yes);
			public override Type PropertyType => Type.GetType(item.TypeName) ?? typeof(string);
			public override bool CanResetValue(object component) => false;
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) => false;

			public override object GetValue(object component)
			{
				PropertySpecEventArgs e = new PropertySpecEventArgs(item, null);
				bag.OnGetValue(e);
				return e.Value;
			}

			public override void SetValue(object component, object value)
			{
				bag.OnSetValue(new PropertySpecEventArgs(item, value));
			}
		}

		public PropertySpecCollection Properties { get; } = new PropertySpecCollection();

		public event PropertySpecEventHandler GetValue;
		public event PropertySpecEventHandler SetValue;

		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
			GetValue?.Invoke(this, e);
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
			SetValue?.Invoke(this, e);
		}

		#region ICustomTypeDescriptor

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			List<PropertyDescriptor> props = new List<PropertyDescriptor>();
			foreach (PropertySpec property in Properties)
			{
				List<Attribute> attrs = new List<Attribute>();
				if (property.Attributes != null)
					attrs.AddRange(property.Attributes);
				if (!string.IsNullOrEmpty(property.Category))
					attrs.Add(new CategoryAttribute(property.Category));
				if (!string.IsNullOrEmpty(property.Description))
					attrs.Add(new DescriptionAttribute(property.Description));
				if (!string.IsNullOrEmpty(property.EditorTypeName))
					attrs.Add(new EditorAttribute(property.EditorTypeName, typeof(UITypeEditor)));
				if (!string.IsNullOrEmpty(property.ConverterTypeName))
					attrs.Add(new TypeConverterAttribute(property.ConverterTypeName));

				PropertySpecDescriptor descriptor = new PropertySpecDescriptor(property, this, property.Name, attrs.ToArray());
				bool bMatches = true;
				if (attributes != null)
					foreach (Attribute filter in attributes)
						bMatches &= descriptor.Attributes.Contains(filter);
				if (bMatches)
					props.Add(descriptor);
			}
			return new PropertyDescriptorCollection(props.ToArray());
		}

		public PropertyDescriptorCollection GetProperties() => GetProperties(new Attribute[0]);
		public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);
		public string GetClassName() => TypeDescriptor.GetClassName(this, true);
		public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);
		public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);
		public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
		public PropertyDescriptor GetDefaultProperty() => Properties.Count > 0 ? GetProperties()[0] : null;
		public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
		public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);
		public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
		public object GetPropertyOwner(PropertyDescriptor pd) => this;

		#endregion
	}
}
