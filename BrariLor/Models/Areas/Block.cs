using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using Rhino.Collections;

namespace BrariLor.Models.Areas
{
    /// <summary>
    /// BELVEVIK class to handle Block area entity.
    /// </summary>
    public class Block : AreaEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Block"/> class.<br/>
        /// Default constructor without parameters formed by a random generated UUID.<br/>
        /// Default value properties:<br/>
        ///<code>
        /// Uim_type: Block
        /// </code>
        /// </summary>
        public Block() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Block"/> class.
        /// </summary>
        /// <param name="uuid">UUID used as identifier.</param>
        public Block(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Block"/> class
        /// from a <see cref="Properties"/> object.
        /// </summary>
        /// <param name="prop">Block properties object.</param>
        public Block(Properties prop) : base(prop) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Block"/> class
        /// from a <see cref="GeometryBase"/> object.
        /// </summary>
        /// <param name="uuid">Input UUID.</param>
        /// <param name="geometry">Geometry input object.</param>
        /// <param name="name">Name used to identify the block.</param>
        public Block(Guid uuid, GeometryBase geometry, string name)
            : base(uuid, geometry, name)
        { }
    }
}
