// Stand-in for Grasshopper.Kernel.GH_Document and IGH_PreviewArgs (no canvas, no timer).
// NewSolution computes every active object in wire order (sources first). A callback given to
// ScheduleSolution runs on the document after the current solution, then the document solves again
// (at most 10 such rounds per NewSolution call); one scheduled outside a solution waits for the next
// NewSolution, which runs it first.
// Simplifications: every solution recomputes every object; AddObject/RemoveObjects with update = true
// solve at once unless a solution is running; DrawPreview asks every component to draw into a pipeline.
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace Grasshopper.Kernel
{
    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display)
        {
            Display = display;
        }

        public DisplayPipeline Display { get; }
    }

    public class GH_Document
    {
        private const int MaxScheduledRounds = 10;
        private readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();
        private readonly List<GH_ScheduleDelegate> scheduled = new List<GH_ScheduleDelegate>();
        private bool solving;

        public delegate void GH_ScheduleDelegate(GH_Document doc);

        public IList<IGH_DocumentObject> Objects => objects.AsReadOnly();
        public string FilePath { get; set; }

        public bool AddObject(IGH_DocumentObject obj, bool update, int index = int.MaxValue)
        {
            if (obj == null || objects.Contains(obj))
                return false;
            if (obj.Attributes == null)
                obj.CreateAttributes();
            objects.Insert(System.Math.Max(0, System.Math.Min(index, objects.Count)), obj);
            if (obj is GH_DocumentObject documentObject)
                documentObject.Document = this;
            if (update && !solving)
                NewSolution(false);
            return true;
        }

        public void RemoveObjects(IEnumerable<IGH_DocumentObject> objs, bool update)
        {
            foreach (IGH_DocumentObject obj in objs.ToList())
            {
                if (!objects.Remove(obj))
                    continue;
                foreach (IGH_Param param in ParamsOf(obj, true))
                {
                    foreach (IGH_Param source in param.Sources.ToList())
                        param.RemoveSource(source);
                    foreach (IGH_Param recipient in param.Recipients.ToList())
                        recipient.RemoveSource(param);
                }
                if (obj is GH_DocumentObject documentObject)
                    documentObject.Document = null;
            }
            if (update && !solving)
                NewSolution(false);
        }

        /// <summary>
        /// The delay argument is ignored here, so the callback waits only for the end of the
        /// running solution or for the next NewSolution. In Grasshopper the delay is a wait in
        /// milliseconds before the scheduled solution starts.
        /// </summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            if (callback != null)
                scheduled.Add(callback);
        }

        public void NewSolution(bool expireAllObjects)
        {
            if (solving)
                return;
            solving = true;
            try
            {
                for (int round = 0; round <= MaxScheduledRounds; round++)
                {
                    GH_ScheduleDelegate[] callbacks = scheduled.ToArray();
                    scheduled.Clear();
                    foreach (GH_ScheduleDelegate callback in callbacks)
                        callback(this);
                    foreach (IGH_DocumentObject obj in SolutionOrder())
                        (obj as GH_ActiveObject)?.ComputeData();
                    if (scheduled.Count == 0)
                        break;
                }
            }
            finally
            {
                solving = false;
            }
        }

        public void DrawPreview(DisplayPipeline display)
        {
            var args = new GH_PreviewArgs(display);
            foreach (GH_Component component in objects.OfType<GH_Component>())
            {
                component.DrawViewportMeshes(args);
                component.DrawViewportWires(args);
            }
        }

        // The document's objects, each after the objects its inputs are wired to.
        private List<IGH_DocumentObject> SolutionOrder()
        {
            var order = new List<IGH_DocumentObject>();
            var seen = new HashSet<IGH_DocumentObject>();
            foreach (IGH_DocumentObject obj in objects)
                Visit(obj, order, seen);
            return order;
        }

        private void Visit(IGH_DocumentObject obj, List<IGH_DocumentObject> order, HashSet<IGH_DocumentObject> seen)
        {
            if (!seen.Add(obj))
                return;
            foreach (IGH_Param input in ParamsOf(obj, false))
            {
                foreach (IGH_Param source in input.Sources)
                {
                    IGH_DocumentObject top = source.Attributes?.Parent?.DocObject ?? source;
                    if (objects.Contains(top))
                        Visit(top, order, seen);
                }
            }
            order.Add(obj);
        }

        private static IEnumerable<IGH_Param> ParamsOf(IGH_DocumentObject obj, bool withOutputs)
        {
            if (obj is IGH_Param param)
                return new[] { param };
            if (obj is GH_Component component)
                return withOutputs ? component.Params.Input.Concat(component.Params.Output) : component.Params.Input;
            return Enumerable.Empty<IGH_Param>();
        }
    }
}
