/*
 * Adds helper objects to the canvas and wires them into this component's inputs: a value list
 * built from Keys for input 1, or a button for an input index chosen from the component's Name.
 * Each helper first deletes whatever currently feeds the target input, then is placed to the left
 * of the component beside that input and added to the document from OnPingDocument.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BrariLor.Components
{
    public abstract class FilterComponent : EntityComponent
    {
        /// <summary>
        /// Keys must be set before UpdateUimValueList runs; each key becomes one list item, and a
        /// null Keys throws in that loop.
        /// </summary>
        public List<String> Keys { get; set; }
        public string InputEntityName { get; set; }

        private protected FilterComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
        }

        public void UpdateUimValueList(GH_Document doc)
        {
            ClearFromGui(1);

            var valuelist = new GH_ValueList();
            valuelist.CreateAttributes();
            SetLocation(valuelist, 1);
            valuelist.ListItems.Clear();

            // The nickname depends on which marker the Name contains, checked in this order; if
            // none match, the value list keeps its default nickname.
            if (Name.Contains("FloorFilter"))
            {
                valuelist.NickName = "Floor";
            }
            else if (Name.Contains("DictionaryInspector"))
            {
                valuelist.NickName = "Dict";
            }
            else if (Name.Contains("EntityFilter"))
            {
                valuelist.NickName = InputEntityName;
            }

            foreach (var key in Keys)
            {
                // The expression wraps the key in double quotes, so picking an item outputs the
                // key as text.
                var item = new GH_ValueListItem(key, $"\"{key}\"");
                valuelist.ListItems.Add(item);
            }

            OnPingDocument().AddObject(valuelist, false);
            Params.Input[1].AddSource(valuelist);
        }

        public void AddButtonObject(GH_Document doc)
        {
            if (Name.Contains("EntityQuery"))
            {
                // The chosen index must exist in Params.Input, or the lookups in ClearFromGui and
                // SetLocation throw.
                AddButtonObjectByIndex(4);
            }
            else if (Name.Contains("EntityContains") || Name.Contains("RhinoDocDataInspector"))
            {
                AddButtonObjectByIndex(3);
            }
            else
            {
                AddButtonObjectByIndex(2);
            }
        }

        private void AddButtonObjectByIndex(int i)
        {
            ClearFromGui(i);

            var button = new GH_ButtonObject();
            button.CreateAttributes();
            SetLocation(button, i);
            OnPingDocument().AddObject(button, false);
            Params.Input[i].AddSource(button);
        }

        public void ClearFromGui(int index)
        {
            var delete = false;
            var source = new List<IGH_Param>();

            if (Params.Input[index].SourceCount > 0)
            {
                source = Params.Input[index].Sources.ToList();
                delete = true;
            }

            if (delete)
            {
                // Deletes the source objects themselves from the document, not only the wires, so
                // anything connected to this input leaves the canvas.
                OnPingDocument().RemoveObjects(source, false);
            }
        }

        public void SetLocation(GH_DocumentObject obj, int index)
        {
            var sourceCount = Params.Input[index].SourceCount;
            // Example: a left edge of 500 and width of 120 give x = 500 - 120 - 60 = 320; each
            // source still on the input moves y down 30 units.
            var x = Attributes.DocObject.Attributes.Bounds.Left - Attributes.Bounds.Width - 60;
            var y = Params.Input[index].Attributes.Bounds.Y + (sourceCount * 30);
            obj.Attributes.Pivot = new PointF(x, y);
        }

        public void DeleteInput(GH_Document doc)
        {
            ClearFromGui(1);
        }

    }
}
