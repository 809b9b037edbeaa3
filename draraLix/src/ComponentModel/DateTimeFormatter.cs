/*
 * Custom formatter for composite formatting: DateTime arguments use their format string, the
 * minimum and maximum DateTime show as "---", and every other argument becomes "NoDate".
 */
using System;

namespace draraLix.ComponentModel
{
	public class DateTimeFormatter : IFormatProvider, ICustomFormatter
	{

		#region IFormatProvider Member

		/// <summary>
		/// Returns itself for every requested type, so String.Format sends each argument through
		/// Format.
		/// </summary>
		public object GetFormat(Type formatType)
		{
			return this;
		}

		#endregion


		#region ICustomFormatter Member

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (arg is DateTime) {
                DateTime time = (DateTime)arg;
				if (time == DateTime.MinValue || time == DateTime.MaxValue) {
					return "---";
                }
				return time.ToString(format);
			}
			return "NoDate";
        }
        #endregion

    }
}
