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
        public IList<double> ResindentialIndex { get; set; }
        public IList<string> ResidentialNames { get; private set; }

        public ProgrammeByLayer() { }
        public ProgrammeByLayer(IList<string> layerName, IList<double> floorHeight, string parentLayerName = "", IList<double> ratioNFA = null, IList<double> ratioSFA = null, IList<double> resindentialIndex = null)
        {
            ParentLayerName = parentLayerName;
            LayerName = layerName;
            FloorHeight = floorHeight;
            if (ratioNFA == null) ratioNFA = LayerName.Select(x => 0.0).ToList();
            RatioNFA = ratioNFA;
            if (ratioSFA == null) ratioSFA = LayerName.Select(x => 0.0).ToList();
            RatioSFA = ratioSFA;
            if (resindentialIndex == null) resindentialIndex = new List<double>();
            ResindentialIndex = resindentialIndex;
            LengthChecking();
            SetResidentialNames(ResindentialIndex);
        }

        private void LengthChecking()
        {
            List<int> list = new List<int>();
            list.Add(LayerName.Count());
            list.Add(FloorHeight.Count());
            list.Add(RatioNFA.Count());
            list.Add(RatioSFA.Count());
            if (!(new HashSet<int>(list).Count == 1))
                throw new System.ArgumentException("Please, provide lists with the same length.");
        }

        private void SetResidentialNames(IList<double> resindentialIndex)
        {
            ResidentialNames = new List<string>();
            for (int i = 0; i < LayerName.Count; ++i)
                if (resindentialIndex.Contains(i)) ResidentialNames.Add(LayerName[i]);
        }

    }
}
