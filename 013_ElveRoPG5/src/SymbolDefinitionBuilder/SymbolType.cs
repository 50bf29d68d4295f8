using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace ElveRo.PG5.SymbolDefinitionBuilder
{
    /// <summary>
    /// PCD Symbol Type descriptions
    /// </summary>
    /// This enumeration is based on the structure of Lanverex PCD SYM blocks
    public enum SymbolType : int
    {
        /// <summary>
        /// PCD Symbol Type description for Flag
        /// </summary>
        [DescriptionAttribute("F")]
        Flag = 0,
        /// <summary>
        /// PCD Symbol Type description for Input
        /// </summary>
        [DescriptionAttribute("I")]
        Input = 1,
        /// <summary>
        /// PCD Symbol Type description for Output
        /// </summary>
        [DescriptionAttribute("O")]
        Output = 2,
        /// <summary>
        /// PCD Symbol Type description for Register
        /// </summary>
        [DescriptionAttribute("R")]
        Register = 3,
        /// <summary>
        /// PCD Symbol Type description for Constant
        /// </summary>
        [DescriptionAttribute("Constant")]
        Constant = 4,
        /// <summary>
        /// PCD Symbol Type description for Text
        /// </summary>
        [DescriptionAttribute("Text")]
        Text = 5,
        /// <summary>
        /// PCD Symbol Type description for Data block
        /// </summary>
        [DescriptionAttribute("DB")]
        DB = 6
    }
}
