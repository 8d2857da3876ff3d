// Stand-in for Grasshopper.Kernel.GH_Component, its param managers and GH_ComponentParamServer.
// Simplifications: no canvas, menus or archiving. The constructor registers the params; ComputeData
// collects the inputs and runs BeforeSolveInstance, SolveInstance per iteration and AfterSolveInstance.
// An exception becomes an Error message and leaves the outputs empty. A component whose required
// (non-optional) input has no data is not solved and gets a Warning. No default preview of outputs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public abstract class GH_Component : GH_ActiveObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            CreateAttributes();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected virtual void BeforeSolveInstance()
        {
        }

        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void AfterSolveInstance()
        {
        }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
        }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
        }

        public override void ClearData()
        {
            base.ClearData();
            foreach (IGH_Param output in Params.Output)
                output.ClearData();
        }

        public override void ComputeData()
        {
            ClearData();
            foreach (IGH_Param input in Params.Input)
                input.CollectData();
            try
            {
                BeforeSolveInstance();
                IGH_Param missing = Params.Input.FirstOrDefault(p => !p.Optional && p.VolatileData.DataCount == 0);
                if (missing != null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {missing.NickName} failed to collect data");
                }
                else
                {
                    var access = new GH_DataAccess(this, false);
                    do
                        SolveInstance(access);
                    while (access.NextIteration());
                }
                AfterSolveInstance();
            }
            catch (Exception e)
            {
                // Only the bare exception message is recorded, whereas Grasshopper puts "Solution
                // exception:" in front of it.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                foreach (IGH_Param output in Params.Output)
                    output.ClearData();
            }
        }

        public class GH_InputParamManager
        {
            private readonly GH_Component owner;

            internal GH_InputParamManager(GH_Component owner)
            {
                this.owner = owner;
            }

            public int AddParameter(IGH_Param param)
            {
                return owner.Params.Register(owner.Params.Input, param);
            }
        }

        public class GH_OutputParamManager
        {
            private readonly GH_Component owner;

            internal GH_OutputParamManager(GH_Component owner)
            {
                this.owner = owner;
            }

            public int AddParameter(IGH_Param param)
            {
                return owner.Params.Register(owner.Params.Output, param);
            }
        }
    }

    public class GH_ComponentParamServer
    {
        private readonly GH_Component owner;

        internal GH_ComponentParamServer(GH_Component owner)
        {
            this.owner = owner;
        }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public int IndexOfInputParam(string name)
        {
            return Input.FindIndex(p => p.Name == name);
        }

        public int IndexOfOutputParam(string name)
        {
            return Output.FindIndex(p => p.Name == name);
        }

        internal int Register(List<IGH_Param> side, IGH_Param param)
        {
            if (param.Attributes == null)
                param.CreateAttributes();
            param.Attributes.Parent = owner.Attributes;
            side.Add(param);
            return side.Count - 1;
        }

        public static IGH_Param CreateDuplicate(IGH_Param original)
        {
            var copy = (IGH_Param)Activator.CreateInstance(original.GetType());
            copy.Name = original.Name;
            copy.NickName = original.NickName;
            copy.Description = original.Description;
            copy.Access = original.Access;
            copy.Optional = original.Optional;
            copy.DataMapping = original.DataMapping;
            return copy;
        }
    }
}
