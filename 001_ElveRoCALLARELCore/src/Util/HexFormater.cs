using System.Text;

namespace ElveRo.CALLAREL.Core.Util
{
    /// <summary>
    /// Shows bytes as hex when it is formatted into a log message ("01 A0 FF").
    /// </summary>
    public class HexFormater
    {
        private readonly byte[] data;
        private readonly int count;

        public HexFormater(byte[] data) : this(data, data == null ? 0 : data.Length) { }

        public HexFormater(byte[] data, int count)
        {
            this.data = data;
            this.count = data == null ? 0 : System.Math.Min(count, data.Length);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(count * 3);
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                    sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
