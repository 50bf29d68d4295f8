/*
 * Reads template XML into simple objects through lazy iterators. CProperties.List yields one entry
 * per Item under each Category in document order. Along the way it marks the first item of each
 * category, applies the read-only flag of both the category and the item, falls back to the
 * Default text when the value is empty, maps stringlist values through CStringItem.Find, and masks
 * enabled saiapassword values.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using System.Xml;

namespace ElveRo.PG5.DeviceConfigurator
{
	public sealed class CStringItem
	{
		public string key;
		public string value;

		public CStringItem(string key, string value)
		{
			this.key = key; this.value = value;
		}

		public static IEnumerable<CStringItem> List(XmlNode root)
		{
			XmlNodeList shapeItems = root.SelectNodes("StringItem");
			foreach (XmlNode shapeItem in shapeItems)
			{
				// The key comes from the "value" attribute and the value from the trimmed inner
				// text; an item without that attribute throws.
				string key  = shapeItem.Attributes["value"].Value; ;
				string value = shapeItem.InnerText.Trim();
				yield return new CStringItem(key, value);
			}
		}
		/// <summary>
		/// The first matching key wins, and when nothing matches, the key itself is returned, so an
		/// unlisted value prints as stored.
		/// </summary>
		public static string Find(string key, XmlNode root)
		{
			foreach (CStringItem s in List(root))
			{
				if (s.key.Equals(key)) return s.value;
			}
			return key;
		}
	}

	public sealed class CProperties
	{
		public string Category;
		public string Type;      
		public string Desc;
		public string Value;
		public string Name;

		public bool	IsNewCategory;		//true if category is different than the predecessor
		public bool IsDefaultValue;		// true if the value is the templated default value
		public bool IsEnabled;			// defined as ro not anymore in the DUI
		public bool IsCatEnabled;

		public CProperties()
		{
			Category = string.Empty; Type = string.Empty; Desc = string.Empty; Value = string.Empty; Name = string.Empty;
			IsNewCategory = false; IsDefaultValue = false; IsEnabled = true; IsCatEnabled = true;
		}

		public static IEnumerable<CProperties> List(XmlNode root)
		{
			XmlNodeList categories = root.SelectNodes("Category");
			foreach (XmlNode category in categories)
			{
				bool bFirst = true;
				bool bCatEnabled = true;
				string categoryName = category.SelectSingleNode("Desc").InnerText.Trim();
				// A missing "ro" attribute throws and is caught, which leaves the category
				// enabled.
				try { bCatEnabled = !(category.Attributes["ro"].Value == "true"); }
				catch {}

				XmlNodeList items = category.SelectNodes("Item");
				foreach (XmlNode item in items)
				{
					CProperties p = new CProperties();
					p.IsCatEnabled = true;
					p.Category = categoryName;
					// Only the first item of each category is marked, which PrintFormatter uses to
					// pick up the category header.
					p.IsNewCategory = bFirst;
					bFirst = false;

					p.Type	 = item.Attributes["type"].Value;
					p.Name = item.Attributes["name"].Value;
					p.Value = item.SelectSingleNode("Value").InnerText.Trim();
					p.Desc = item.SelectSingleNode("Desc").InnerText.Trim();
					if (bCatEnabled)
					{
						// An item without an "ro" attribute counts as enabled; a read-only
						// category disables all of its items regardless.
						try { p.IsEnabled = !(item.Attributes["ro"].Value == "true");}
						catch {p.IsEnabled = true;}
					}
					else
					{
						p.IsEnabled = false;
						p.IsCatEnabled = false;
					}
					// An empty value falls back to the Default child, which must then exist.
					if (p.Value.Length == 0)
					{
						p.Value = item.SelectSingleNode("Default").InnerText.Trim();
						p.IsDefaultValue = true;
					}

					if (p.Type == "stringlist")
					{
						XmlNode stringTable = item.SelectSingleNode("StringList");
						p.Value = CStringItem.Find(p.Value, stringTable);
					}
					if ((p.Type == "saiapassword") && (p.IsEnabled == true))
					{
						p.Value = "*****";
					}

					yield return p;
				}
			}
		}
	}
}
