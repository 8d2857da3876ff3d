/*
 * Aggregates a list of Floor objects into building-level area totals and per-programme breakdowns.
 * The list constructor replaces a null list with an empty one, zeroes the totals and creates empty
 * dictionaries, sets the label, then sums each floor's Area, optionally weighted by its NFA or SFA
 * ratio. The figures are computed once at construction, so later edits to Floors or its floors are
 * not reflected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;
using Rhino.Collections;

namespace BrariLor.Models.Buildings
{
    /// <summary>
    /// Class Building to describe the generic class of a Building.
    /// </summary>

    public class Building : Entity
    {
        /// <summary>
        /// Standard Properties
        /// </summary>
        #region [Standard Properties]

        public List<Floor> Floors { get; set; }
        public double GFA { get; set; }
        public double NFA { get; set; }
        public double SFA { get; set; }
        public ArchivableDictionary ProgrammeGFA { get; set; }
        public ArchivableDictionary ProgrammeNFA { get; set; }
        public ArchivableDictionary ProgrammeSFA { get; set; }
        public double ResidentialGFA { get; set; }

        #endregion [Standard Properties]

        /// <summary>
        /// Constructors
        /// </summary>

        #region [Constructors]

        public Building() { }
        /// <summary>
        /// Only this overload initialises anything; new Building() with no argument binds to the
        /// parameterless constructor and leaves Floors and the dictionaries null.
        /// </summary>
        public Building(List<Floor> floors = null)
        {
            InitializeVariables(floors);
            // Floors cannot be null here, since SetFloors replaces a null argument with an empty
            // list; a building without floors gets a label ending in ":0" and zero totals.
            Label = String.Format("UIM.{0}:{1}", TypeString, Floors.Count);
            if (Floors != null)
            {
                SetAreaData();
                SetProgrammeData();
            }
        }
        #endregion [Constructors]

        /// <summary>
        /// Init Variables for Building-Entity
        /// </summary>

        private void InitializeVariables(List<Floor> floors = null)
        {
            SetFloors(floors);
            GFA = 0.0;
            NFA = 0.0;
            SFA = 0.0;
            ProgrammeGFA = new ArchivableDictionary();
            ProgrammeNFA = new ArchivableDictionary();
            ProgrammeSFA = new ArchivableDictionary();
            ResidentialGFA = 0.0;
        }

        /// <summary>
        /// Set Floor Build-In
        /// </summary>
        /// <param name="floors"></param>
        private void SetFloors(List<Floor> floors)
        {
            if (floors == null) Floors = new List<Floor>();
            else Floors = floors;
        }

        /// <summary>
        /// Set Area Data of Building and Floors
        /// </summary>
        private void SetAreaData()
        {
            GFA = Floors.Select(x => x.Area).Sum();
            // Each floor contributes Area times its ratio; floors of 100 and 200 with RatioNFA 0.8
            // and 0.5 give NFA 80 + 100 = 180.
            NFA = Floors.Select(x => x.Area * x.RatioNFA).Sum();
            SFA = Floors.Select(x => x.Area * x.RatioSFA).Sum();
            // Only floors flagged IsResidential count towards this total.
            ResidentialGFA = Floors.Where(x => x.IsResidential).Select(x => x.Area).Sum();
        }

        /// <summary>
        /// Set data from Programmes
        /// </summary>
        private void SetProgrammeData()
        {
            // Floors are grouped by programme name and summed per group; two "Office" floors of
            // 100 and 150 plus a "Retail" floor of 80 give Office = 250 and Retail = 80. A floor
            // with a null ProgrammeName makes ToDictionary throw.
            Dictionary<string, double> programmeGFA = Floors.GroupBy(x => x.ProgrammeName,
                x => x.Area).ToDictionary(g => g.Key, g => g.ToList().Sum());
            Dictionary<string, double> programmeNFA = Floors.GroupBy(x => x.ProgrammeName,
                x => x.Area * x.RatioNFA).ToDictionary(g => g.Key, g => g.ToList().Sum());
            Dictionary<string, double> programmeSFA = Floors.GroupBy(x => x.ProgrammeName,
                x => x.Area * x.RatioSFA).ToDictionary(g => g.Key, g => g.ToList().Sum());
            foreach (var item in programmeGFA) ProgrammeGFA.Set(item.Key, item.Value);
            foreach (var item in programmeNFA) ProgrammeNFA.Set(item.Key, item.Value);
            foreach (var item in programmeSFA) ProgrammeSFA.Set(item.Key, item.Value);
        }
    }
}
