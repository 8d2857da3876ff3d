/*
 * Holds parallel per-layer lists of layer names, floor heights and NFA/SFA ratios, checks that
 * they have equal lengths, and resolves which layer names are residential from a list of indices.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Models.Buildings
{
    public class ProgrammeByLayer : Entity
    {
        public string ParentLayerName { get; set; }
        public IList<string> LayerName { get; set; }
        public IList<double> FloorHeight { get; set; }
        public IList<double> RatioNFA { get; set; }
        public IList<double> RatioSFA { get; set; }
        public IList<double> ResidentialIndex { get; set; }
        public IList<string> ResidentialNames { get; private set; }

        public ProgrammeByLayer() { }
        public ProgrammeByLayer(IList<string> layerName, IList<double> floorHeight, string parentLayerName = "", IList<double> ratioNFA = null, IList<double> ratioSFA = null, IList<double> residentialIndex = null)
        {
            ParentLayerName = parentLayerName;
            LayerName = layerName;
            FloorHeight = floorHeight;
            // Missing ratio lists default to 0.0 for every layer, sized from LayerName so the
            // length check passes; a null LayerName throws here.
            if (ratioNFA == null) ratioNFA = LayerName.Select(x => 0.0).ToList();
            RatioNFA = ratioNFA;
            if (ratioSFA == null) ratioSFA = LayerName.Select(x => 0.0).ToList();
            RatioSFA = ratioSFA;
            if (residentialIndex == null) residentialIndex = new List<double>();
            ResidentialIndex = residentialIndex;
            LengthChecking();
            SetResidentialNames(ResidentialIndex);
        }

        private void LengthChecking()
        {
            List<int> lengths = new List<int>();
            lengths.Add(LayerName.Count());
            lengths.Add(FloorHeight.Count());
            lengths.Add(RatioNFA.Count());
            lengths.Add(RatioSFA.Count());
            // The four counts collapse to one distinct value only when all lists match; three
            // names with two heights give {3, 2} and throw. ResidentialIndex is not part of this
            // check.
            if (!(new HashSet<int>(lengths).Count == 1))
                throw new System.ArgumentException("Please, provide lists with the same length.");
        }

        private void SetResidentialNames(IList<double> residentialIndex)
        {
            ResidentialNames = new List<string>();
            for (int i = 0; i < LayerName.Count; ++i)
                if (residentialIndex.Contains(i)) ResidentialNames.Add(LayerName[i]);
        }

    }
}
