// Stand-in for Grasshopper.Kernel.Types: IGH_Goo, IGH_GooProxy, GH_Goo<T> and the plain goo types
// (GH_String, GH_Boolean, GH_Number, GH_Integer, GH_Colour, GH_Vector, GH_Rectangle, GH_ObjectWrapper).
// Simplifications: casts cover the .NET and Rhino types the plug-in reads; numbers and text use the
// invariant culture; Write stores the text form under "value" and Read casts it back; the proxy only
// knows its owner (no UI).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GooProxy
    {
        IGH_Goo ProxyOwner { get; }
    }

    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        string TypeDescription { get; }

        IGH_Goo Duplicate();

        IGH_GooProxy EmitProxy();

        bool CastFrom(object source);

        bool CastTo<Q>(out Q target);

        object ScriptVariable();

        string ToString();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T value)
        {
            m_value = value;
        }

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        /// <summary>
        /// Value-type goo such as GH_Boolean, GH_Integer, GH_Vector or GH_Colour is always valid
        /// here unless it overrides this test, as GH_Number does. In Grasshopper, GH_Goo&lt;T&gt;
        /// leaves IsValid abstract, so each goo type defines its own test.
        /// </summary>
        public virtual bool IsValid => Value != null;
        public string IsValidWhyNot => IsValid ? null : $"{TypeName} has no valid value";
        public abstract string TypeName { get; }
        public virtual string TypeDescription => $"A {TypeName.ToLowerInvariant()} value";

        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();

        public IGH_GooProxy EmitProxy() => new GH_GooProxy(this);

        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo)
                source = goo.ScriptVariable();
            return source != null && Accept(source);
        }

        // Takes a plain (non-goo) value; false when it cannot become a T.
        protected abstract bool Accept(object source);

        public virtual bool CastTo<Q>(out Q target)
        {
            if (Value is Q same)
            {
                target = same;
                return true;
            }
            Type type = Nullable.GetUnderlyingType(typeof(Q)) ?? typeof(Q);
            if (Value is IConvertible && (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)))
            {
                try
                {
                    target = (Q)System.Convert.ChangeType(Value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                }
            }
            target = default;
            return false;
        }

        public virtual object ScriptVariable() => Value;

        public override string ToString() => Value == null ? "Null" : System.Convert.ToString(Value, CultureInfo.InvariantCulture);

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("value", ToString());
            return true;
        }

        public virtual bool Read(GH_IReader reader) => CastFrom(reader.GetString("value"));

        private class GH_GooProxy : IGH_GooProxy
        {
            public GH_GooProxy(IGH_Goo owner)
            {
                ProxyOwner = owner;
            }

            public IGH_Goo ProxyOwner { get; }
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String()
        {
        }

        public GH_String(string value) : base(value)
        {
        }

        public override string TypeName => "Text";

        protected override bool Accept(object source)
        {
            if (!(source is IConvertible) && !source.GetType().IsValueType)
                return false;
            Value = System.Convert.ToString(source, CultureInfo.InvariantCulture);
            return true;
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean()
        {
        }

        public GH_Boolean(bool value) : base(value)
        {
        }

        public override string TypeName => "Boolean";

        protected override bool Accept(object source)
        {
            switch (source)
            {
                case bool b:
                    Value = b;
                    return true;
                case string s:
                    s = s.Trim().ToLowerInvariant();
                    bool yes = s == "true" || s == "yes" || s == "1", no = s == "false" || s == "no" || s == "0";
                    if (yes || no)
                        Value = yes;
                    return yes || no;
                case IConvertible c when !(c is char) && !(c is DateTime):
                    Value = c.ToDouble(CultureInfo.InvariantCulture) != 0;
                    return true;
            }
            return false;
        }
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number()
        {
        }

        public GH_Number(double value) : base(value)
        {
        }

        public override string TypeName => "Number";
        public override bool IsValid => !double.IsNaN(Value) && !double.IsInfinity(Value);

        protected override bool Accept(object source)
        {
            if (!GH_Integer.ToDouble(source, out double d))
                return false;
            Value = d;
            return true;
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer()
        {
        }

        public GH_Integer(int value) : base(value)
        {
        }

        public override string TypeName => "Integer";

        protected override bool Accept(object source)
        {
            if (!ToDouble(source, out double d) || Math.Abs(d) > int.MaxValue)
                return false;
            Value = (int)Math.Round(d, MidpointRounding.AwayFromZero);
            return true;
        }

        internal static bool ToDouble(object source, out double value)
        {
            value = 0;
            switch (source)
            {
                case string s:
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                case bool b:
                    value = b ? 1 : 0;
                    return true;
                case IConvertible c when !(c is char) && !(c is DateTime):
                    value = c.ToDouble(CultureInfo.InvariantCulture);
                    return true;
            }
            return false;
        }
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour()
        {
        }

        public GH_Colour(Color value) : base(value)
        {
        }

        public override string TypeName => "Colour";

        protected override bool Accept(object source)
        {
            switch (source)
            {
                case Color c:
                    Value = c;
                    return true;
                case int argb:
                    Value = Color.FromArgb(argb);
                    return true;
                case string s:
                    int[] parts = s.Split(',').Select(p => int.TryParse(p.Trim(), out int v) && v >= 0 && v <= 255 ? v : -1).ToArray();
                    if (parts.Length == 3 && parts.All(p => p >= 0))
                        Value = Color.FromArgb(parts[0], parts[1], parts[2]);
                    else if (parts.Length == 4 && parts.All(p => p >= 0))
                        Value = Color.FromArgb(parts[0], parts[1], parts[2], parts[3]);
                    else if (Color.FromName(s.Trim()).IsKnownColor)
                        Value = Color.FromName(s.Trim());
                    else
                        return false;
                    return true;
            }
            return false;
        }

        public override string ToString() => Value.A == 255 ? $"{Value.R},{Value.G},{Value.B}" : $"{Value.A},{Value.R},{Value.G},{Value.B}";
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector()
        {
        }

        public GH_Vector(Vector3d value) : base(value)
        {
        }

        public override string TypeName => "Vector";

        protected override bool Accept(object source)
        {
            switch (source)
            {
                case Vector3d v:
                    Value = v;
                    return true;
                case Point3d p:
                    Value = new Vector3d(p.X, p.Y, p.Z);
                    return true;
            }
            return false;
        }
    }

    public class GH_Rectangle : GH_Goo<Rectangle3d>
    {
        public GH_Rectangle()
        {
        }

        public GH_Rectangle(Rectangle3d value) : base(value)
        {
        }

        public override string TypeName => "Rectangle";

        /// <summary>
        /// Only a Rectangle3d value is accepted here, so a rectangle drawn as a curve or polyline
        /// fails to convert. Grasshopper's GH_Rectangle also converts a curve that forms a
        /// rectangle.
        /// </summary>
        protected override bool Accept(object source)
        {
            if (!(source is Rectangle3d r))
                return false;
            Value = r;
            return true;
        }
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper()
        {
        }

        public GH_ObjectWrapper(object value) : base(value)
        {
        }

        public override string TypeName => Value == null ? "Null" : Value.GetType().Name;

        public override bool CastFrom(object source) => source != null && Accept(source);

        protected override bool Accept(object source)
        {
            Value = source is GH_ObjectWrapper wrapper ? wrapper.Value : source;
            return true;
        }

        public override bool CastTo<Q>(out Q target)
        {
            if (base.CastTo(out target))
                return true;
            if (Value is IGH_Goo inner)
                return inner.CastTo(out target);
            return false;
        }
    }
}
