using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using Rhino.Collections;

namespace BrariLor.Models.Areas
{
    /// <summary>
    /// BELVEVIK class to handle District area entity. It adds no members: every constructor only
    /// forwards its arguments to AreaEntity, so UUID, geometry, name and Properties handling all
    /// live in the base class, and changes to that behaviour belong there rather than here.
    /// </summary>
    public class District: AreaEntity
    {   
        /// <summary>
        /// Initializes a new instance of the <see cref="District"/> class.<br/>
        /// Default constructor without parameters formed by a random generated UUID.<br/>
        /// Default value properties:<br/>
        ///<code>
        /// Uim_type: District
        /// </code>
        /// </summary>
        public District() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="District"/> class.
        /// </summary>
        /// <param name="uuid">UUID used as identifier.</param>
        public District(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="District"/> class
        /// from a <see cref="Properties"/> object.
        /// </summary>
        /// <param name="prop">District properties object.</param>
        public District(Properties prop) : base(prop) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="District"/> class
        /// from a <see cref="GeometryBase"/> object.
        /// </summary>
        /// <param name="uuid">Input UUID.</param>
        /// <param name="geometry">Geometry input object.</param>
        /// <param name="name">Name used to identify the district.</param>
        public District(Guid uuid, GeometryBase geometry, string name)
            : base(uuid, geometry, name)
        { }
    }
}
