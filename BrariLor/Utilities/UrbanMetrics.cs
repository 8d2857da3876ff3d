/*
 * Computes density ratios from areas, each rounded to two decimals: coverage as the children's
 * share of the parent, tare as the uncovered share, and OSR from GSI and FSI.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Utilities
{
    public static class UrbanMetrics
    {
        public static double CoverageGSI(List<double> childAreas, double parentArea)
        {
            return Math.Round(childAreas.Sum() / parentArea, 2);
        }

        public static double Tare(List<double> childAreas, double parentArea)
        {
            return Math.Round((parentArea - childAreas.Sum()) / parentArea, 2);
        }

        public static double OSR(double gsi, double fsi)
        {
            return Math.Round((1 - gsi) / fsi, 2);
        }
    }
}
