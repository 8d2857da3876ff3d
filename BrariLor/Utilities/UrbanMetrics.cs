using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Utilities
{
    public static class UrbanMetrics
    {
        public static double CoverageGSI(List<double> childAreas, double parentArea)
        {
            var value = Math.Round(childAreas.Sum() / parentArea, 2);
            return value;
        }

        public static double Tare(List<double> childAreas, double parentArea)
        {
            var value = Math.Round((parentArea - childAreas.Sum()) / parentArea, 2);
            return value;
        }

        public static double OSR(double gsi, double fsi)
        {
            var value = Math.Round((1 - gsi) / fsi, 2);
            return value;
        }
    }
}
