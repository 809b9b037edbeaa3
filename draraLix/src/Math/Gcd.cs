/*
 * Computes greatest common divisors of 64-bit integers with Euclid's remainder loop, either for
 * two numbers or folded pairwise over an array.
 */
namespace draraLix.Math
{
    using System;

    public static class Gcd
    {
        /// <summary>
        /// Finds the GCD of two 64-bit signed integers.
        /// </summary>
        /// <param name="a">First number.</param>
        /// <param name="b">Second number.</param>
        public static Int64 Compute(Int64 a, Int64 b)
        {
            // For 12 and 18: 12 % 18 = 12 gives (18, 12), then (12, 6), then (6, 0), so the result
            // is 6.
            while (b != 0)
            {
                Int64 remainder = a % b;
                a = b;
                b = remainder;
            }
            // C# remainders keep the sign of the dividend, so the result is made non-negative
            // here.
            return a < 0 ? -a : a;
        }

        public static Int64 Compute(Int64[] numbers)
        {
            // An empty array yields 0, and a single element is returned as is, without taking its
            // absolute value.
            if (numbers.Length == 0)
                return 0;
            if (numbers.Length == 1)
                return numbers[0];
            Int64 gcd = Compute(numbers[0], numbers[1]);
            for (int i = 2; i < numbers.Length; i++)
            {
                gcd = Compute(gcd, numbers[i]);
            }
            return gcd;
        }
    }
}
