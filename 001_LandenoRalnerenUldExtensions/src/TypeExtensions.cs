/*
 * Converts a boxed object[] into doubles and drops any element that is not a boxed double, so
 * {1.0, 2, "x"} gives {1.0}.
 */
using System;
using System.Linq;

namespace Landeno.Ralneren.UldExtensions
{
    public static class TypeExtensions
    {
        public static double[] ToDoubleArray(this Object obj)
        {
            if (!(obj is Object[] vObjs ))
                throw new ArgumentException("obj has to be of type object[]");
            return vObjs.OfType<double>().ToArray();
        }
    }
}
