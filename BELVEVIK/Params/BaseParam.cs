using System.Drawing;
using Grasshopper.Kernel;
using BrariLor.Models;

namespace BrariLor.Params
{
    /// <summary>
    /// BaseParam for all parameters in BrariLor.Params.
    /// Parameters are used to contain data as an input/output in Grasshopper
    /// </summary>
    /// <typeparam name="T">Data type for params T : Model</typeparam>
    /// <seealso cref="GH_Param{T}" />
    public abstract class BaseParam<T> : GH_Param<T> where T : Entity
    {
        /// <summary>
        /// Hidden, so derived params stay off the toolbar unless they override this.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <param name="name">Name of this parameter.</param>
        /// <param name="nickname">Nickname of this parameter. Cannot be empty.</param>
        /// <param name="description">Description of this parameter.</param>
        /// <param name="category">Primary categorization of this parameter.</param>
        /// <param name="subcategory">Secondary categorization of this parameter.</param>
        /// <param name="access">Tree or list access mode.</param>
        public BaseParam(string name, string nickname, string description, string category, string subcategory,
            GH_ParamAccess access) : base(name, nickname, description, category, subcategory, access)
        {
        }

        /// <summary>
        /// Looks up an image resource named after the runtime type, e.g. "UserdataParam", and falls
        /// back to the shared BaseParam image when none exists.
        /// </summary>
        protected override Bitmap Icon => BrariLor.Properties.Resources.ResourceManager.GetObject(GetType().Name) as Bitmap ??
                                          BrariLor.Properties.Resources.BaseParam;
    }
}
