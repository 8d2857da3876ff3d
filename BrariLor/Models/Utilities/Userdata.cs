/*
 * Entity holding user-given name/value pairs, each value kept as its string form, with a label
 * listing the names.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using System.Linq;


namespace BrariLor.Models.Utilities
{
    public class Userdata : Entity
    {
        // Properties

        public Dictionary<string, string> Data { get; set; }

        // Constructors

        public Userdata() : base()
        { }

        public Userdata(IList<string> names, IList<object> values) : base()
        {
            this.FeedData(names, values);
            // For example, names height and use give "UIM.Userdata:height:use".
            this.Label = "UIM." + this.TypeString + ":" + string.Join(":", this.Data.Keys.ToList());
        }

        // Methods
        public void FeedData(IList<string> names, IList<object> values)
        {
            this.Data = new Dictionary<string, string>();
            // Names and values are paired by index; a repeated name makes Dictionary.Add throw,
            // and fewer values than names runs out of range.
            for (int i = 0; i < names.Count; i++) this.Data.Add(names[i], values[i].ToString());
        }
    }
}
