using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Models.Buildings
{   
    /// <summary>
    /// Create a list of programme by stacks. Where each stack value is a floor height and the number of floors for the same height.
    /// </summary>
    public class ProgrammeByStack: Entity
    {

        public IList<string> ProgrammeName { get; set; }
        public IList<int> NumberOfFloors { get; set; }
        public IList<double> FloorHeight { get; set; }
        public IList<double> RatioNFA { get; set; }
        public IList<double> RatioSFA { get; set; }
        public IList<int> ResidentialIndex { get; set; }

        // Stack Lists
        public IList<string> NameStack { get; set; }
        public IList<string> ResidentialNames { get; private set; }
        public IList<double> RatioNFAStack { get; set; }
        public IList<double> RatioSFAStack { get; set; }
        public IList<double> HeightStack { get; set; }
        public IList<double> HeightSeries { get; set; }

        public ProgrammeByStack() { }

        /// <summary>
        /// New Programme by stack.
        /// </summary>
        /// <param name="programmeName">List of the name of the programs, e.g. Residential, Commercial.</param>
        /// <param name="numberFloors">List of number of floors by programme.</param>
        /// <param name="floorHeight">List of floor heights by programmme (negative values for underground floors, at the same order of prog names).</param>
        /// <param name="ratioNFA">List of ratios for net floor area by programme name.</param>
        /// <param name="ratioSFA">List of ratios for sellable net floor area by programme name.</param>
        /// <param name="residentialIndex">List of index of residential programs trough, e.g. [0,1,2], lists starts with 0.</param>
        /// <exception cref="ArgumentException"></exception>
        public ProgrammeByStack(IList<string> programmeName, IList<int> numberFloors, IList<double> floorHeight,
            IList<double> ratioNFA = null, IList<double> ratioSFA = null, IList<int> residentialIndex = null)
        {
            ProgrammeName = programmeName;
            NumberOfFloors = numberFloors;
            FloorHeight = floorHeight;

            if (ratioNFA == null)
                ratioNFA = programmeName.Select(x => 0.0).ToList();
            RatioNFA = ratioNFA;

            if (ratioSFA == null)
                ratioSFA = programmeName.Select(x => 0.0).ToList();
            RatioSFA = ratioSFA;

            // -1 never matches an index, so by default no programme is residential.
            if (residentialIndex == null)
                residentialIndex = programmeName.Select(x => -1).ToList();
            ResidentialIndex = residentialIndex;

            // The order matters here. The lists are checked before SetStackAttributes indexes them
            // all by i, and SetHeightSeries reads the HeightStack that SetStackAttributes builds.
            // ResidentialIndex is not length-checked.
            LengthChecking();
            CheckNegativeValues();
            CheckNegativeNumberFloors();
            SetStackAttributes();
            SetHeightSeries();
            SetResidentialNames(ResidentialIndex);
        }

        private void LengthChecking()
        {
            List<int> lengths = new List<int>();
            lengths.Add(ProgrammeName.Count());
            lengths.Add(NumberOfFloors.Count());
            lengths.Add(FloorHeight.Count());
            lengths.Add(RatioNFA.Count());
            lengths.Add(RatioSFA.Count());
            HashSet<int> testCount = new HashSet<int>(lengths);
            if (testCount.Count != 1)
                throw new ArgumentException("Please, provide lists with the same length.");

        }

        /// <summary>
        /// All underground heights must come before the first non-negative one. For example, [-3,
        /// -3, 4] passes and [-3, 4, -3] throws. An all-negative list passes.
        /// </summary>
        private void CheckNegativeValues()
        {
            List<double> negativeTest = new();
            for (int i=0;i<FloorHeight.Count;i++)
            {
                if (FloorHeight[i] >= 0)
                {
                    negativeTest = FloorHeight.ToList().GetRange(i, FloorHeight.Count-i);
                    break;
                }
            }
            if (negativeTest.Count > 0)
            {
                for (int i = 0; i < negativeTest.Count; i++)
                {
                    if (negativeTest[i] < 0)
                        throw new ArgumentException("Negative numbers are allowed only at the beginning of the list.");
                }
            }
        }

        /// <summary>
        /// Zero is allowed, and such a programme adds no stack entries.
        /// </summary>
        private void CheckNegativeNumberFloors()
        {
            foreach(int item in NumberOfFloors)
            {
                if (item < 0)
                    throw new ArgumentException("Please, provide positive integer numbers to n. floors input.");
            }
        }

        /// <summary>
        /// Each programme is repeated NumberOfFloors times in input order, so floors [2, 1] for A
        /// and B give A, A, B.
        /// </summary>
        private void SetStackAttributes()
        {
            HeightStack = new List<double>();
            NameStack = new List<string>();
            RatioNFAStack = new List<double>();
            RatioSFAStack = new List<double>();

            for(int i=0; i < FloorHeight.Count;i++)
            {
                for(int j = 0; j < NumberOfFloors[i]; j++)
                {
                    HeightStack.Add(FloorHeight[i]);
                    NameStack.Add(ProgrammeName[i]);
                    RatioNFAStack.Add(RatioNFA[i]);
                    RatioSFAStack.Add(RatioSFA[i]);
                }
            }
        }
        /// <summary>
        /// Refresh the programme by stack attributes. This method is necessary because the sequence is created after the object instantiation.
        /// </summary>
        public void RefreshStackAttributes()  { SetStackAttributes(); SetHeightSeries(); }
        
        /// <summary>
        /// For example, heights [-3, -3, 4, 4, 4] give [-6, -3, 0, 4, 8], which is the base
        /// elevation of each floor relative to ground. A height of exactly 0 passes neither filter
        /// and gets no elevation.
        /// </summary>
        private void SetHeightSeries()
        {
            // create height accumulative by bellow ground floors
            List<double> groundHeights = HeightStack.Where(x => x > 0).ToList(); // create height list
            List<double> belowGroundHeights = HeightStack.Where(x => x < 0).ToList(); // create height list
            belowGroundHeights.Reverse(); // the deepest floor comes first: accumulate from the ground down
            List<double> accumulativeBelowGround = GetAccumulateHeight(belowGroundHeights, true); // accumulate upwards
            accumulativeBelowGround.Reverse(); // reverse list to go from bottom to top

            // create height accumulative for ground floor
            List<double> accumulativeGround = GetAccumulateHeight(groundHeights, false); // accumulate starting from the start point

            // Concate list with bellound ground first, then the ground list
            HeightSeries = accumulativeBelowGround.Concat(accumulativeGround).ToList(); // concat lists
        }

        /// <summary>
        /// With shift, each entry includes its own height. Without shift, it includes only the
        /// heights before it. So [3, 4] gives [3, 7] with shift and [0, 3] without.
        /// </summary>
        private static List<double> GetAccumulateHeight(List<double> height, bool shift=false)
        {
            List<double> res = new List<double>();
            for (int i=0; i< height.Count; i++)
            {
                if(shift)
                    res.Add(height.GetRange(0, i+1).Sum());
                else
                    res.Add(height.GetRange(0, i).Sum());
            }
            return res;
        }

        private void SetResidentialNames(IList<int> residentialIndex)
        {
            ResidentialNames = new List<string>();
            for(int i=0;i< ProgrammeName.Count;i++)
            {
                // Indices outside the programme range are ignored.
                if (residentialIndex.Contains(i))
                    ResidentialNames.Add(ProgrammeName[i]);
            }
            
        }

    }
}
