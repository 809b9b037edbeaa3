using System;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Предоставляет методы преобразования объекта <see cref="DBNull"/> в объекты с.ль и обратное преобразование.
    /// </summary>
    public static class DbConversion
    {
        /// <summary>
        /// Преобразует указанное значение в тип <see cref="DateTime"/>.
        /// </summary>
        /// <param name="o">
        /// Преобразуемое значение.
        /// </param>
        public static DateTime ToDateTime(object o)
        {
            // DBNull becomes DateTime.MinValue, so a real MinValue from the database cannot be
            // told apart from null.
            if (DBNull.Value.Equals(o))
            {
                return DateTime.MinValue;
            }
            else
            {
                // The direct cast throws InvalidCastException for anything that is not a boxed
                // DateTime, including a C# null.
                DateTime dt = (DateTime)o;
                if (dt.Kind == DateTimeKind.Unspecified)
                {
                    // Values with no kind are marked Local without changing the clock time.
                    dt = DateTime.SpecifyKind(dt, DateTimeKind.Local);
                }
                return dt;
            }
        }

        /// <summary>
        /// Преобразует указанный объект в целое число со знаком (32 бита).
        /// </summary>
        /// <param name="o">
        /// Значение, пребразуемое в целое число.
        /// </param>
        /// <returns>
        /// Если <paramref name="o"/> равен DBNull, будет возвращено 0.
        /// </returns>
        public static int ToInt32(object o)
        {
            if (DBNull.Value.Equals(o))
            {
                return 0;
            }
            else
            {
                // Unboxing requires an exact Int32. A boxed short, long or decimal throws
                // InvalidCastException.
                return (int)o;
            }
        }

        /// <summary>
        /// DBNull becomes false. Anything else goes through Convert.ToInt16, so 0 means false, any
        /// other number means true, and boolean values are converted as well.
        /// </summary>
        public static bool ToBoolean(object o)
        {
            if (DBNull.Value.Equals(o))
            {
                return false;
            }
            else
            {
                return Convert.ToInt16(o) != 0;
            }
        }

        /// <summary>
        /// DBNull becomes null. Any value that is not a string throws InvalidCastException.
        /// </summary>
        public static string ToString(object o)
        {
            if (DBNull.Value.Equals(o))
            {
                return null;
            }
            else
            {
                return (string)o;
            }
        }
        
        /// <summary>
        /// Преобразует указанный объект в интервал времени.
        /// </summary>
        /// <param name="o">
        /// Значение, пребразуемое в интервал.
        /// </param>
        /// <returns>
        /// Если значение <paramref name="o"/> равно DBNull, метод вернет <see cref="TimeSpan.Zero"/>.
        /// </returns>
        public static TimeSpan ToTimeSpan(object o)
        {
            if (DBNull.Value.Equals(o))
            {
                return TimeSpan.Zero;
            }
            else
            {
                // A DateTime column keeps only its time of day. For example, 2000-01-01 13:45
                // gives 13:45:00.
                if (o.GetType() == typeof(DateTime))
                {
                    return ((DateTime)o).TimeOfDay;
                }
                else
                {
                    return (TimeSpan)o;
                }
            }
        }
    }
}
