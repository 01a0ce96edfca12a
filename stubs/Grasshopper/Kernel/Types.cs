// Stand-in for the Grasshopper host: the data types (goo) that travel through wires, and their conversions.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        IGH_Goo Duplicate();
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
        public virtual string TypeName => typeof(T).Name;
        /// <summary>
        /// Duplicate is a shallow copy here, so a duplicated curve or mesh goo shares its geometry
        /// object with the original, whereas Grasshopper's geometry goo duplicate the geometry as
        /// well.
        /// </summary>
        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public virtual object ScriptVariable() => m_value;
        /// <summary>Converts the value to the target type: the value itself, then the numeric, text and geometric conversions.</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (GH_Convert.TryConvert(m_value, typeof(Q), out object result)) { target = (Q)result; return true; }
            return false;
        }
        public override string ToString() => m_value == null ? "<null>" : GH_Convert.Format(m_value);
    }

    /// <summary>Wraps any object on a generic wire; the object itself travels.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => m_value?.GetType().Name ?? "null";
    }

    public class GH_Number : GH_Goo<double> { public GH_Number() { } public GH_Number(double v) : base(v) { } public override bool IsValid => true; }
    public class GH_Integer : GH_Goo<int> { public GH_Integer() { } public GH_Integer(int v) : base(v) { } public override bool IsValid => true; }
    public class GH_Boolean : GH_Goo<bool> { public GH_Boolean() { } public GH_Boolean(bool v) : base(v) { } public override bool IsValid => true; }
    public class GH_String : GH_Goo<string> { public GH_String() { } public GH_String(string v) : base(v) { } }
    public class GH_Point : GH_Goo<Point3d> { public GH_Point() { } public GH_Point(Point3d v) : base(v) { } public override bool IsValid => true; }
    public class GH_Vector : GH_Goo<Vector3d> { public GH_Vector() { } public GH_Vector(Vector3d v) : base(v) { } public override bool IsValid => true; }
    public class GH_Interval : GH_Goo<Interval> { public GH_Interval() { } public GH_Interval(Interval v) : base(v) { } public override bool IsValid => true; }
    public class GH_Curve : GH_Goo<Curve> { public GH_Curve() { } public GH_Curve(Curve v) : base(v) { } }
    public class GH_Mesh : GH_Goo<Mesh> { public GH_Mesh() { } public GH_Mesh(Mesh v) : base(v) { } }

    /// <summary>The conversions between wire data and the types the components ask for.</summary>
    public static class GH_Convert
    {
        public static bool TryConvert(object value, Type target, out object result)
        {
            result = null;
            if (value is IGH_Goo goo && !target.IsInstanceOfType(goo)) value = goo.ScriptVariable();
            if (value == null) return false;
            if (target.IsInstanceOfType(value)) { result = value; return true; }
            if (typeof(IGH_Goo).IsAssignableFrom(target))
            {
                IGH_Goo made = ToGoo(value, target);
                if (made == null) return false;
                result = made; return true;
            }
            try
            {
                switch (value)
                {
                    case double d when target == typeof(int): result = (int)Math.Round(d); return true;
                    case double d when target == typeof(bool): result = d != 0; return true;
                    case double d when target == typeof(float): result = (float)d; return true;
                    case int i when target == typeof(double): result = (double)i; return true;
                    case int i when target == typeof(bool): result = i != 0; return true;
                    case int i when target == typeof(float): result = (float)i; return true;
                    case bool b when target == typeof(double): result = b ? 1.0 : 0.0; return true;
                    case bool b when target == typeof(int): result = b ? 1 : 0; return true;
                    case string s when target == typeof(double): result = double.Parse(s, CultureInfo.InvariantCulture); return true;
                    case string s when target == typeof(int): result = int.Parse(s, CultureInfo.InvariantCulture); return true;
                    case string s when target == typeof(bool): result = bool.Parse(s); return true;
                    case double d when target == typeof(Interval): result = new Interval(d, d); return true;
                    case int i when target == typeof(Interval): result = new Interval(i, i); return true;
                    case Point3d p when target == typeof(Vector3d): result = new Vector3d(p); return true;
                    case Vector3d v when target == typeof(Point3d): result = new Point3d(v); return true;
                }
                if (target == typeof(string)) { result = Format(value); return true; }
            }
            catch (FormatException) { }
            return false;
        }

        static IGH_Goo ToGoo(object value, Type gooType)
        {
            if (gooType == typeof(IGH_Goo) || gooType == typeof(GH_ObjectWrapper)) return new GH_ObjectWrapper(value);
            foreach (Type t in new[] { typeof(GH_Number), typeof(GH_Integer), typeof(GH_Boolean), typeof(GH_String), typeof(GH_Point), typeof(GH_Vector), typeof(GH_Interval), typeof(GH_Curve), typeof(GH_Mesh) })
            {
                if (!gooType.IsAssignableFrom(t)) continue;
                Type inner = t.BaseType.GetGenericArguments()[0];
                if (!TryConvert(value, inner, out object v)) return null;
                var goo = (IGH_Goo)Activator.CreateInstance(t);
                t.GetProperty("Value").SetValue(goo, v);
                return goo;
            }
            return null;
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value?.ToString() ?? "<null>";
            }
        }
    }
}
