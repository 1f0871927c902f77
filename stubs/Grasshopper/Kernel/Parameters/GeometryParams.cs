// Plain stand-in of Grasshopper (the host's visual programming kernel): the geometry parameters and the
// parameter manager's Add...Parameter calls for them.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Point : GH_StandardParam<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Contains a collection of three-dimensional points") { }
        public override Guid ComponentGuid => new Guid("fbac3e32-f100-4292-8692-77240a42fd1a");
    }

    public class Param_Vector : GH_StandardParam<GH_Vector>
    {
        public Param_Vector() : base("Vector", "Vec", "Contains a collection of three-dimensional vectors") { }
        public override Guid ComponentGuid => new Guid("16ef3e75-e315-4899-b531-d3166b42dac9");
    }

    public class Param_Plane : GH_StandardParam<GH_Plane>
    {
        public Param_Plane() : base("Plane", "Pln", "Contains a collection of three-dimensional axis-systems") { }
        public override Guid ComponentGuid => new Guid("4f8984c4-7c7a-4d69-b0a2-183cbb330d20");
    }

    public class Param_Curve : GH_StandardParam<GH_Curve>
    {
        public Param_Curve() : base("Curve", "Crv", "Contains a collection of generic curves") { }
        public override Guid ComponentGuid => new Guid("d5967b9f-e8ee-436b-a8ad-29fdcecf32d5");
    }

    public class Param_Surface : GH_StandardParam<GH_Surface>
    {
        public Param_Surface() : base("Surface", "Srf", "Contains a collection of generic surfaces") { }
        public override Guid ComponentGuid => new Guid("deaf8653-5528-4286-807c-3de8b8dad781");
    }

    public class Param_Brep : GH_StandardParam<GH_Brep>
    {
        public Param_Brep() : base("Brep", "Brep", "Contains a collection of Breps (Boundary REPresentations)") { }
        public override Guid ComponentGuid => new Guid("919e146f-30ae-4aae-be34-4d72f555e7da");
    }

    public class Param_Mesh : GH_StandardParam<GH_Mesh>
    {
        public Param_Mesh() : base("Mesh", "Mesh", "Contains a collection of polygon meshes") { }
        public override Guid ComponentGuid => new Guid("1e936df3-0eea-4246-8549-514cb8862b7a");
    }

    public class Param_SubD : GH_StandardParam<GH_SubD>
    {
        public Param_SubD() : base("SubD", "SubD", "Contains a collection of SubDs") { }
        public override Guid ComponentGuid => new Guid("89cd1a12-0007-4581-99ba-66578665e610");
    }

    public class Param_Box : GH_StandardParam<GH_Box>
    {
        public Param_Box() : base("Box", "Box", "Contains a collection of boxes") { }
        public override Guid ComponentGuid => new Guid("c9482db6-bea9-448d-98ff-fed6d69a8efc");
    }

    public class Param_Rectangle : GH_StandardParam<GH_Rectangle>
    {
        public Param_Rectangle() : base("Rectangle", "Rec", "Contains a collection of rectangles") { }
        public override Guid ComponentGuid => new Guid("83da014b-a550-4bf5-89ff-16e54225bd5d");
    }

    public class Param_Circle : GH_StandardParam<GH_Circle>
    {
        public Param_Circle() : base("Circle", "C", "Contains a collection of circles") { }
        public override Guid ComponentGuid => new Guid("d1028c72-ff86-4057-9eb0-36c687a4d98c");
    }

    public class Param_Line : GH_StandardParam<GH_Line>
    {
        public Param_Line() : base("Line", "L", "Contains a collection of line segments") { }
        public override Guid ComponentGuid => new Guid("8529dbdf-9b6f-42e9-8e1f-c7a2bde56a70");
    }

    /// <summary>Any geometry: items keep their own goo type (points, curves, breps, meshes...).</summary>
    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("ac2bc2cb-70fb-4dd5-9c78-7e1ea97fe278");
        /// <summary>
        /// This stub always returns cancel for both the single and the multiple prompt, so no
        /// geometry can be set from the parameter's menu, unlike Grasshopper, which asks the user
        /// to pick geometry in the Rhino viewport.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref IGH_GeometricGoo value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_GeometricGoo> values) => GH_GetterResult.cancel;
    }
}

namespace Grasshopper.Kernel
{
    public abstract partial class GH_ParamManager
    {
        public IGH_Param AddPointParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Point(), n, k, d, a);
        public IGH_Param AddVectorParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Vector(), n, k, d, a);
        public IGH_Param AddVectorParameter(string n, string k, string d, GH_ParamAccess a, Vector3d v) => AddWithDefault<Param_Vector, GH_Vector>(new Param_Vector(), n, k, d, a, new[] { v });
        public IGH_Param AddPlaneParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Plane(), n, k, d, a);
        public IGH_Param AddPlaneParameter(string n, string k, string d, GH_ParamAccess a, Plane v) => AddWithDefault<Param_Plane, GH_Plane>(new Param_Plane(), n, k, d, a, new[] { v });
        public IGH_Param AddCurveParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Curve(), n, k, d, a);
        public IGH_Param AddSurfaceParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Surface(), n, k, d, a);
        public IGH_Param AddBrepParameter(string n, string k, string d) => Add(new Param_Brep(), n, k, d, GH_ParamAccess.item);
        public IGH_Param AddBrepParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Brep(), n, k, d, a);
        public IGH_Param AddMeshParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Mesh(), n, k, d, a);
        public IGH_Param AddSubDParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_SubD(), n, k, d, a);
        public IGH_Param AddGeometryParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Geometry(), n, k, d, a);
        public IGH_Param AddBoxParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Box(), n, k, d, a);
        public IGH_Param AddRectangleParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Rectangle(), n, k, d, a);
        public IGH_Param AddCircleParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Circle(), n, k, d, a);
        public IGH_Param AddLineParameter(string n, string k, string d, GH_ParamAccess a) => Add(new Param_Line(), n, k, d, a);
    }
}
