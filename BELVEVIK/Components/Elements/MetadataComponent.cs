/*
 * Collects project, creator and geolocation text from nine optional inputs and packs it into one
 * Metadata object on the single output. Project Name and Project Version are read first, and a
 * failed read stops the solve with a warning. The other seven inputs are read afterwards, and any
 * failed read ends the solve without a message. The date string is checked against a fixed digit
 * pattern, but a mismatch only warns and the value is still used. The coordinate vector becomes a
 * lat/lng/alt string dictionary before everything is handed to the Metadata constructor.
 */
using Grasshopper.Kernel;
using BrariLor.Params.Cities;
using BrariLor.Models.Cities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Rhino.Geometry;
using JalvoNix.Extensions;
using BrariLor.Assemblies;

namespace BrariLor.Components.Elements
{
    public class MetadataComponent : EntityComponent
    {
        #region variables
        public override Guid ComponentGuid => new Guid("CE56D499-3F89-414B-8F9C-7335DC663C23");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion

        #region constructors
        public MetadataComponent()
            : base("Metadata", "Metadata", "You can apply custom Metadata to the UIM City entity.",
                  AssemblyGlobals.Name, "City")
        { }
        #endregion

        protected override ParamDefinition[] Inputs => inputs;
        /// <summary>
        /// Every input is optional, so any field may arrive empty. The Geo Coordinates vector is
        /// read as X latitude, Y longitude and Z altitude, which the dictionary built in
        /// SolveInstance relies on.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Project Name",
                NickName = "N",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Project Version",
                NickName = "V",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Project Date",
                NickName = "D",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Project Team",
                NickName = "T",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Creator Name",
                NickName = "C",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Company Name",
                NickName = "CO",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Copyright Owner",
                NickName = "O",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Vector()
            {
                Name = "Geo Coordinates",
                NickName = "G",
                Description = "Only accepts a XYZ VECTOR where\nX is Latitude\nY is Longitude\nZ is altitude",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Geo Crs",
                NickName = "GC",
                Description = "Only accepts STRING text.",
                Optional = true
            }),
        };

        protected override ParamDefinition[] Outputs => outputs;
        /// <summary>
        /// Shared by the output's Name and NickName, and NickName takes only its first character,
        /// so it reads "M".
        /// </summary>
        const string _Output = "Metadata";
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new MetadataParam()
            {
                Name = _Output,
                NickName = _Output.Substring(0,1),
                Description = "Output Metadata",
                Access = GH_ParamAccess.list
            })
        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These two are read with GetData and give a visible warning on failure, unlike the
            // later TryGetData reads, which return without any message.
            if (!Params.GetData(DA, "Project Name", out string projectName) || !Params.GetData(DA, "Project Version", out string projectVersion))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Project Name and Project Version failed to collect data");
                return;
            }

            #region project
            // Each later read returns early on failure and leaves the output unset for this solve.
            // The out variables are used below only after every read has succeeded.
            if (!Params.TryGetData(DA, "Project Date", out string date)) { return; }
            if (!Params.TryGetData(DA, "Project Team", out string projectTeam)) { return; }
            #endregion

            #region creator
            if (!Params.TryGetData(DA, "Creator Name", out string creator)) { return; }
            if (!Params.TryGetData(DA, "Company Name", out string organization)) { return; }
            if (!Params.TryGetData(DA, "Copyright Owner", out string copyrightOwner)) { return; }
            #endregion

            #region geolocation
            // Held as a nullable Vector3d, so a null value selects the branch that stores null
            // coordinates instead of formatted numbers.
            if (!Params.TryGetData(DA, "Geo Coordinates", out Vector3d? vector)) { return; }
            if (!Params.TryGetData(DA, "Geo Crs", out string geoCrs)) { return; }

            #region exceptions
            // The pattern demands four digits starting with 1 or 2, a dash, two digits starting
            // with 0 or 1, a dash, and two digits starting with 0 to 3. Only the first digit of
            // each part is range-limited, and a one-digit month or day fails the fixed width. A
            // mismatch only warns and the date is still stored, while a null date skips the check.
            if (date != null && !Regex.Match(date, @"^[1-2][0-9][0-9][0-9]-[0-1][0-9]-[0-3][0-9]$").Success)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error: Please provide the correct date in format YYYY-MM-DD");
            }
            #endregion

            // The dictionary always gets the same three keys, lat, lng and alt, whether or not a
            // vector arrived, so readers can look them up without checking for presence.
            Dictionary<string, string> geoCoordinates = new Dictionary<string, string>();
            if (vector != null)
            {
                // InvariantCulture keeps a dot as the decimal separator on every system, so X =
                // 52.5 becomes "52.5" rather than "52,5" under a locale that writes decimal
                // commas.
                geoCoordinates.Add("lat", vector.Value.X.ToString(CultureInfo.InvariantCulture));
                geoCoordinates.Add("lng", vector.Value.Y.ToString(CultureInfo.InvariantCulture));
                geoCoordinates.Add("alt", vector.Value.Z.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // With no vector the three keys stay present but map to null rather than being
                // left out.
                geoCoordinates.Add("lat", null);
                geoCoordinates.Add("lng", null);
                geoCoordinates.Add("alt", null);
            }
            #endregion

            // Arguments are passed in a different order from the inputs: coordinates come third,
            // before the date, and the CRS comes last. Any change must match the constructor's
            // positions, not the input list.
            Metadata metadata = new Metadata(projectName, projectVersion, geoCoordinates,
                date, projectTeam, creator, organization, copyrightOwner, geoCrs);
            DA.SetData(0, metadata);
        }
    }
}
