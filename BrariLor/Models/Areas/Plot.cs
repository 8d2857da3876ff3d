using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using Rhino.Collections;

namespace BrariLor.Models.Areas
{
    /// <summary>
    /// BELVEVIK class to handle Plot area entity.
    /// </summary>
    public class Plot : AreaEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.<br/>
        /// Default constructor without parameters formed by a random generated UUID.<br/>
        /// Default value properties:<br/>
        ///<code>
        /// Uim_type: Plot
        /// </code>
        /// </summary>
        public Plot() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.
        /// </summary>
        /// <param name="uuid">UUID used as identifier.</param>
        public Plot(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class
        /// from a <see cref="Properties"/> object.
        /// </summary>
        /// <param name="prop">Plot properties object.</param>
        public Plot(Properties prop) : base(prop) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class
        /// from a <see cref="GeometryBase"/> object.
        /// </summary>
        /// <param name="uuid">Input UUID.</param>
        /// <param name="geometry">Geometry input object.</param>
        /// <param name="name">Name used to identify the object.</param>
        public Plot(Guid uuid, GeometryBase geometry, string name)
            : base(uuid, geometry, name)
        { }
    }
}
