/*
 * Reports the folder holding the saved Grasshopper document that this component belongs to. It
 * reads no inputs. SolveInstance asks the owning document for its file path and outputs that
 * path's directory on the single output.
 */
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using BrariLor.Assemblies;
using BrariLor.Params.Cities;
using JalvoNix.Extensions;
using System.IO;
using System;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    ///     Register the component into Grasshopper
    /// </summary>
    public class ProjectFolderComponent : EntityComponent
    {

        /// <summary>
        /// Never assigned, so the Inputs property returns null for this component.
        /// </summary>
        private static readonly ParamDefinition[] inputs;


        private static readonly ParamDefinition[] outputs =
        {

            new ParamDefinition(new Param_String
            {
                Name = "Path",
                NickName = "P",
                Description = "Path to the current opened file."
            })
        };

        /// <summary>
        ///     Define the component structure
        /// </summary>
        public ProjectFolderComponent() : base("ProjectFolder",
                                               "ProjectFolder",
                                               "Use this component to locate the path you are working on in the current Grasshopper file in use.",
                               AssemblyGlobals.Name,
                               "uimData I/O")
        { }

        // Identification
        public override Guid ComponentGuid => new Guid("FE5A3BA7-B211-4D15-9E5D-BA176821923A");

        // Dock into another category
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        // Parameters
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        ///     Collect and init data from inputs and outputs
        /// </summary>
        /// <param name="DA">The data access wrapper</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // OnPingDocument returns the document that owns this component. Its FilePath stays
            // null until that document has been saved to disk.
            string path = OnPingDocument().FilePath;

            // An unsaved document has no folder to report, so the output stays empty and an error
            // is shown instead.
            if (path == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This file has not been saved. The path cannot be retrieved.");
                return;
            }

            // Strips the file name from the path: a document saved as Projects\site\model.gh
            // yields Projects\site.
            string directory = Path.GetDirectoryName(path);

            DA.SetData(0, directory);
        }
    }
}
