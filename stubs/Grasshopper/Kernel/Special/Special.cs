// Stand-in for Grasshopper.Kernel.Special: GH_ValueList (with GH_ValueListItem) and GH_ButtonObject.
// Simplifications: no UI. A value list gives the selected item's value (the first item until another is
// selected); an item's expression is evaluated only as a quoted text, a number or true/false, any other
// expression gives its text. A button gives false, and true during the solution that Press() runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }
        public string Expression { get; set; }
        public bool Selected { get; set; }

        public IGH_Goo Value
        {
            get
            {
                string text = (Expression ?? string.Empty).Trim();
                if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                    return new GH_String(text.Substring(1, text.Length - 2));
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                    return new GH_Number(number);
                if (bool.TryParse(text, out bool flag))
                    return new GH_Boolean(flag);
                return new GH_String(text);
            }
        }
    }

    public class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base("Value List", "List", "Provides a list of preset values to choose from", "Params", "Input", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e0b");
        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();
        public GH_ValueListItem FirstSelectedItem => ListItems.FirstOrDefault(x => x.Selected) ?? ListItems.FirstOrDefault();

        public void SelectItem(int index)
        {
            for (int i = 0; i < ListItems.Count; i++)
                ListItems[i].Selected = i == index;
        }

        public override void CollectData()
        {
            ClearData();
            GH_ValueListItem item = FirstSelectedItem;
            if (item != null)
                VolatileData.Append(item.Value, new GH_Path(0));
        }
    }

    public class GH_ButtonObject : GH_Param<GH_Boolean>
    {
        public GH_ButtonObject() : base("Button", "Button", "Button object with two values", "Params", "Input", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e0c");
        public bool ButtonDown { get; private set; }

        public override void CollectData()
        {
            ClearData();
            VolatileData.Append(new GH_Boolean(ButtonDown), new GH_Path(0));
        }

        // The host's click: one solution with the button down, then one with it up again.
        public void Press()
        {
            GH_Document doc = OnPingDocument();
            ButtonDown = true;
            try
            {
                doc?.NewSolution(false);
            }
            finally
            {
                ButtonDown = false;
            }
            doc?.NewSolution(false);
        }
    }
}
