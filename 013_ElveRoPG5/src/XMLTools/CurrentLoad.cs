namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// Summary description for CurrentLoad.
	/// </summary>
	public struct CurrentLoad
	{
		public int iLoad5V;
		public int iLoad24V;

		/// <summary>
		/// Constructor
		/// </summary>
		public CurrentLoad (int iLoad5v,int iLoad24v)
		{
			this.iLoad5V = iLoad5v;
			this.iLoad24V= iLoad24v;
		}

		/// <summary>
		/// Overloads addition
		/// </summary>
		public static CurrentLoad operator +(CurrentLoad a,CurrentLoad b)
		{
			CurrentLoad result = new CurrentLoad();
			result.iLoad5V = a.iLoad5V + b.iLoad5V;
			result.iLoad24V = a.iLoad24V + b.iLoad24V;
			return result;
		}
		
		/// <summary>
		/// Overloads subtraction
		/// </summary>
		public static CurrentLoad operator -(CurrentLoad a,CurrentLoad b)
		{
			CurrentLoad result = new CurrentLoad();
			result.iLoad5V = a.iLoad5V - b.iLoad5V;
			result.iLoad24V = a.iLoad24V - b.iLoad24V;
			return result;
		}
		
		/// <summary>
		/// Overload bigger than
		/// </summary>
		public static bool operator >(CurrentLoad a,CurrentLoad b)
		{
			if ( a.iLoad5V > b.iLoad5V || a.iLoad24V > b.iLoad24V )
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Overload smaller than
		/// </summary>
		public static bool operator <(CurrentLoad a,CurrentLoad b)
		{
			if ( a.iLoad5V < b.iLoad5V && a.iLoad24V <= b.iLoad24V ||
				a.iLoad5V <= b.iLoad5V && a.iLoad24V < b.iLoad24V )
				return true;
			else
				return false;
		}
	}
}
