using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using Rhino.Collections;

namespace BrariLor.Models.Areas
{
    /// <summary>
    /// BELVEVIK class to handle Plan area entity. Like Block, District and Plot it declares nothing
    /// beyond constructors passing straight to AreaEntity, so any state or behaviour a Plan has is
    /// inherited, and changing it means changing AreaEntity, which its siblings share.
    /// </summary>
    public class Plan : AreaEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Plan"/> class.<br/>
        /// Default constructor without parameters formed by a random generated UUID.<br/>
        /// Default value properties:<br/>
        ///<code>
        /// Uim_type: Plan
        /// </code>
        /// </summary>
        public Plan() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plan"/> class.
        /// </summary>
        /// <param name="uuid">UUID used as identifier.</param>
        public Plan(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plan"/> class
        /// from a <see cref="Properties"/> object.
        /// </summary>
        /// <param name="prop">Plan properties object.</param>
        public Plan(Properties prop) : base(prop) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plan"/> class
        /// from a <see cref="GeometryBase"/> object.
        /// </summary>
        /// <param name="uuid">Input UUID.</param>
        /// <param name="geometry">Geometry input object.</param>
        /// <param name="name">Name used to identify the plan.</param>
        public Plan(Guid uuid, GeometryBase geometry, string name)
            : base(uuid, geometry, name)
        { }
    }
}
