/*
 * Wraps one Assembly and reads its identity and descriptive attributes on demand, so callers can
 * show version and product text without reflection code of their own. Both constructors only store
 * the assembly, and no value is cached, so every property read repeats the reflection call. The
 * attribute-backed properties look up one assembly-level attribute type each and return null when
 * the assembly does not carry it. Version is the exception: it comes from the assembly name rather
 * than from an attribute.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace ElveRo.PG5
{
	#region SplashScreenStart
	/// <summary>
	/// class to read the attributes of an assembly
	/// </summary>
	public class AssemblyAttributes
	{
		// constructor
		public AssemblyAttributes(Type type)
		{
			// Takes the assembly that defines the given type, not the assembly of the caller, so
			// passing a type from another library describes that library.
			this.m_assembly = type.Assembly;
		}
		public AssemblyAttributes(Assembly assembly)
		{
			this.m_assembly = assembly;
		}

		/// <summary>
		/// CodeBase, EscapedCodeBase, FullName, ImageRuntimeVersion and Location pass straight
		/// through to the wrapped Assembly, so their values and exceptions are those of the
		/// framework.
		/// </summary>
		public string CodeBase
		{
			get{return this.m_assembly.CodeBase;}
		}
		public string EscapedCodeBase
		{
			get{return this.m_assembly.EscapedCodeBase;}
		}
		public string FullName
		{
			get{return this.m_assembly.FullName;}
		}

		public string ImageRuntimeVersion
		{
			get{return this.m_assembly.ImageRuntimeVersion;}
		}
		public string Location
		{
			get{return this.m_assembly.Location;}
		}
		/// <summary>
		/// Attribute.GetCustomAttribute returns null when the attribute is absent, which becomes a
		/// null result here, and it throws AmbiguousMatchException if the attribute were applied
		/// more than once; the same holds for each property that follows this pattern.
		/// </summary>
		public string Company
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyCompanyAttribute));
				if(att != null) return (att as AssemblyCompanyAttribute).Company;
				return null;
			}
		}
		public string Configuration
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyConfigurationAttribute));
				if(att != null) return (att as AssemblyConfigurationAttribute).Configuration;
				return null;
			}
		}
		public string Copyright
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyCopyrightAttribute));
				if(att != null) return (att as AssemblyCopyrightAttribute).Copyright;
				return null;
			}
		}
		public string Culture
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyCultureAttribute));
				if(att != null) return (att as AssemblyCultureAttribute).Culture;
				return null;
			}
		}
		public string DefaultAlias
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyDefaultAliasAttribute));
				if(att != null) return (att as AssemblyDefaultAliasAttribute).DefaultAlias;
				return null;
			}
		}
		public string Description
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyDescriptionAttribute));
				if(att != null) return (att as AssemblyDescriptionAttribute).Description;
				return null;
			}
		}
		/// <summary>
		/// Reads the file version attribute, which can differ from Version below because Version
		/// comes from the assembly name.
		/// </summary>
		public string FileVersion
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyFileVersionAttribute));
				if(att != null) return (att as AssemblyFileVersionAttribute).Version;
				return null;
			}
		}
		public string InformationalVersion
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyInformationalVersionAttribute));
				if(att != null) return (att as AssemblyInformationalVersionAttribute).InformationalVersion;
				return null;
			}
		}
		public string KeyFile
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyKeyFileAttribute));
				if(att != null) return (att as AssemblyKeyFileAttribute).KeyFile;
				return null;
			}
		}
		public string KeyName
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyKeyNameAttribute));
				if(att != null) return (att as AssemblyKeyNameAttribute).KeyName;
				return null;
			}
		}
		public string Product
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyProductAttribute));
				if(att != null) return (att as AssemblyProductAttribute).Product;
				return null;
			}
		}
		public string Title
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyTitleAttribute));
				if(att != null) return (att as AssemblyTitleAttribute).Title;
				return null;
			}
		}
		public string Trademark
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(AssemblyTrademarkAttribute));
				if(att != null) return (att as AssemblyTrademarkAttribute).Trademark;
				return null;
			}
		}
		public string Version
		{
			get
			{
				System.Version version = this.m_assembly.GetName().Version;
				if(version != null) return version.ToString();
				return null;
			}
		}
		public string Feature
		{
			get
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(ObfuscationAttribute));
				if(att != null) return (att as ObfuscationAttribute).Feature;
				return null;
			}
			set
			{
				Attribute att = Attribute.GetCustomAttribute(this.m_assembly, typeof(ObfuscationAttribute));
				if(att != null) (att as ObfuscationAttribute).Feature = value;
			}
		}
		#region private data
		/// <summary>
		/// Set once in a constructor and never replaced, so every property describes the same
		/// assembly for the life of the object.
		/// </summary>
		private Assembly m_assembly;
		#endregion
	}
	#endregion
}
