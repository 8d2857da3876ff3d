/*
 * Base for the library's Grasshopper components: subclasses describe their parameters as
 * ParamDefinition arrays, and the sealed registration overrides add what CreateTwin returns for
 * each definition, in array order. Before every solve the component shows AssemblyGlobals.Version
 * as its message and stops with an exception when AssemblyGlobals reports the assembly as not
 * valid.
 */
using Grasshopper.Kernel;
using BrariLor.Assemblies;
using BrariLor.Validations;
using System.Drawing;
using Param = JalvoNix.Extensions.IGH_ParamExtension;

namespace BrariLor.Components
{
    public abstract class EntityComponent : GH_Component
    {
        /// <summary>
        /// Null or an empty array gives a component with no inputs; array order sets the input
        /// indices that subclasses read by position.
        /// </summary>
        protected abstract ParamDefinition[] Inputs { get; }

        protected abstract ParamDefinition[] Outputs { get; }

        private protected EntityComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
        }

        /// <summary>
        /// Looks up a resource named after the concrete class, so a subclass gets its icon from a
        /// resource with its type name; otherwise the Unknown image is used.
        /// </summary>
        protected override Bitmap Icon => (Bitmap)Properties.Resources.ResourceManager.GetObject(GetType().Name) ?? Properties.Resources.Unknown;

        protected sealed override void RegisterInputParams(GH_InputParamManager manager)
        {
            if (Inputs != null && Inputs.Length > 0)
            {
                foreach (var input in Inputs)
                    manager.AddParameter(Param.CreateTwin(input.Param));
            }
        }

        protected sealed override void RegisterOutputParams(GH_OutputParamManager manager)
        {
            if (Outputs != null && Outputs.Length > 0)
            {
                foreach (var output in Outputs)
                    manager.AddParameter(Param.CreateTwin(output.Param));
            }
        }

        protected override void BeforeSolveInstance()
        {
            Message = AssemblyGlobals.Version;
            // Runs before any solving, so an invalid assembly state halts the component with
            // AssemblyGlobals.Message instead of producing output.
            if (!AssemblyGlobals.IsValid)
                throw new RuntimeException(AssemblyGlobals.Message);
        }

        protected struct ParamDefinition
        {
            public readonly IGH_Param Param;

            public ParamDefinition(IGH_Param param)
            {
                Param = param;
            }

            /// <summary>
            /// Defaults give a required, item-access parameter with no data mapping; T needs a
            /// public parameterless constructor so it can be built here.
            /// </summary>
            public static ParamDefinition Create<T>(
                string name,
                string nickname,
                string description,
                GH_ParamAccess access = GH_ParamAccess.item,
                bool optional = false,
                GH_DataMapping mapping = GH_DataMapping.None)
                where T : class, IGH_Param, new()
            {
                var param = new T {
                    Name = name,
                    NickName = nickname,
                    Description = description,
                    Access = access,
                    Optional = optional,
                    DataMapping = mapping
                };

                return new ParamDefinition(param);
            }
        }
    }
}
