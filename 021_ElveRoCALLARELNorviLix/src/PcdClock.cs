/*
 * Holds controller clock fields as plain Int16 values with no range checks. Year is the only field
 * that is transformed on the way in or out.
 */
using System;

namespace ElveRo.CALLAREL.NorviLix
{
	public class PcdClock
	{
		/// <summary>
		/// Number of clock fields on the wire, one BCD byte each.
		/// </summary>
		public const int N = 8;

		private Int16 _WeekOfYear;
		public Int16 WeekOfYear
		{
			get {return _WeekOfYear;}
			set {_WeekOfYear = value;}
		}

		private Int16 _DayOfWeek;
		public Int16 DayOfWeek
		{
			get {return _DayOfWeek;}
			set {_DayOfWeek = value;}
		}

		private Int16 _Year;
		public Int16 Year
		{
			get {return Year4Digits(_Year);}
			set {_Year = Year2Digits(value);}
		}
		internal static Int16 Year2Digits(Int16 year)
		{
			return (Int16)(year % 100);
		}
		/// <summary>
		/// Year is kept as two digits and widened on read with a pivot at 50. Setting 2023 stores
		/// 23 and reads back 2023, and setting 1987 reads back 1987. Setting 2075 stores 75 and
		/// reads back 1975, so only the years 1950 to 2049 round-trip.
		/// </summary>
		internal static Int16 Year4Digits(Int16 Year)
		{
			Year = (Int16)(Year % 100);   // tansform 2 digits representation -> 2000+
			return (Int16)((Year < 50) ? (2000 + Year) : (1900 + Year));
		}
        
		private Int16 _Month;
		public Int16 Month
		{
			get {return _Month;}
			set {_Month = value;}
		}

		private Int16 _Day;
		public Int16 Day
		{
			get {return _Day;}
			set {_Day = value;}
		}

		private Int16 _Hour;
		public Int16 Hour
		{
			get {return _Hour;}
			set {_Hour = value;}
		}

		private Int16 _Minute;
		public Int16 Minute
		{
			get {return _Minute;}
			set {_Minute = value;}
		}

		private Int16 _Second;
		public Int16 Second
		{
			get {return _Second;}
			set {_Second = value;}
		}
	}
}
