/*
 * Base for every model object, making it a Grasshopper IGH_Goo value that can travel along
 * component wires. The constructor names the type after the runtime class and sets a default
 * label, and the Name setter generates a name when given null or empty text. Casting yields either
 * a GH_String of the type name or the object itself. Writing stores only the type name, and
 * reading is not supported.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Newtonsoft.Json;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using BrariLor.Models.Interfaces;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;


namespace BrariLor.Models
{
    public abstract class Entity: IEntity, IGH_Goo
    {
        // Properties

        public Guid Uuid { get; set; }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The fallback takes the last five characters of the id's first group, so id
                // 1a2b3c4d on a Mobility gives "Mobility-b3c4d"; Uuid must already be set.
                if (value != "" && value != null) _name = value;
                else _name = this.TypeString + "-" + this.Uuid.ToString().Split('-')[0].Substring(this.Uuid.ToString().Split('-')[0].Length - 5);
            }
        }

        public string Label { get; set; }

        public string TypeString { get; set; }

        // Constructors
        public Entity()
        {
            // Set type        
            string[] typeNamespace = this.GetType().ToString().Split('.');
            // Takes the last dotted segment of the full type name, so
            // "BrariLor.Models.Elements.Mobility" gives "Mobility".
            TypeString = typeNamespace[typeNamespace.Length - 1];

            Label = "UIM." + TypeString;

        }

        public Entity(Guid guid, string name) : this()
        {
            // Uuid is assigned before Name because the name fallback reads it.
            Uuid = guid;
            Name = name;
        }

        // Methods

        // Redefinition
        public override string ToString() => Label;

        // IGhoo methods

        public bool IsValid => GetType() != null;
        public string IsValidWhyNot => IsValid ? null : "Not Valid";
        public string TypeName => TypeString;
        public string TypeDescription => TypeString;

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so in subclasses the duplicate shares reference
        /// members such as Geometry and Properties with the original.
        /// </summary>
        public IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();

        public IGH_GooProxy EmitProxy() => null;

        public bool CastFrom(object source) => false;

        /// <summary>
        /// Enables a cast from this object to another
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool CastTo<T>(out T target)
        {
            // Checked first, so a target of object or IGH_Goo receives the type-name string rather
            // than the entity.
            if (typeof(T).IsAssignableFrom(typeof(GH_String)))
            {
                target = (T)(object)new GH_String(TypeString);
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GetType()))
            {
                target = (T)(object)this;
                return true;
            }
            else
            {
                target = default(T);
                return false;
            }
        }

        /// <summary>
        /// IGH_Goo method
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            string type = this != null ? this.TypeString: null;
            // Only the type name is stored, under the key "string".
            if (type != null) writer.SetString("string", type);
            return true;
        }

        /// <summary>
        /// IGH_Goo method
        /// </summary>
        public virtual bool Read(GH_IReader reader)
        {
            return false;
        }

        public object ScriptVariable()
        {
            return null;
        }
    }
}
