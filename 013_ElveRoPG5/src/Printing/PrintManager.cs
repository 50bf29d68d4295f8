/*
 * An abstract base for printing features. Each manager creates its own PrintEngine and exposes the
 * engine's body element and print information. Subclasses fill BodyElement with primitives, supply
 * PrintSetup and ShowPrintPreview, and reach the preview through PrintPreview. Print shows the
 * engine's print dialog. The help manager is stored for subclasses.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Generic print manager that combines a print engine with print table generator.
	/// Examples for use can be seen in the print iomap or properties.
	/// </summary>
	public abstract class PrintManager
	{
		/// <summary>
		/// Print engine that manages the printing process via PrintPrimitives.
		/// </summary>
		protected PrintEngine printEngine;

		protected HelpManager helpManager;

		
		/// <summary>
		/// The constructor.
		/// </summary>
		protected PrintManager()
		{
			// Created here, so BodyElement and PrintInfo can be used as soon as the object exists.
			this.printEngine = new PrintEngine();
		}

		/// <summary>
		/// Sets up the page layout and colors with the user selected values.
		/// </summary>
		public abstract void PrintSetup();

		/// <summary>
		/// Starts print preview (if not in single table print mode)
		/// </summary>
		/// <param name="parentForm">Dialogs parent form. 
		/// Can be null (but do not use inside Dialogs!).</param>
		public abstract void ShowPrintPreview( Form parentForm );

		/// <summary>
		/// Starts the print process (shows print dialog first if set)
		/// </summary>
		public virtual	void Print()
		{
			this.printEngine.ShowPrintDialog();
		}

		/// <summary>
		/// The shared path that subclass ShowPrintPreview overrides use to open the engine's
		/// preview.
		/// </summary>
		protected void PrintPreview( Form parentForm, FormSettings previewFormSetting )
		{
			this.printEngine.ShowPreview( parentForm, previewFormSetting );
		}

		public PrintElement BodyElement
		{
			get
			{
				return this.printEngine.Body;
			}
		}

		public PrintInformation PrintInfo
		{
			get
			{
				return this.printEngine.printInformation;
			}
		}

		public HelpManager HelpManager
		{
			set { this.helpManager = value; }
		}
	}
}
