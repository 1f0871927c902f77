/*
 * Bakes Grasshopper geometry and hatches into the active Rhino document on a named layer. Each
 * public method first resolves the layer by name, creating it in black when no layer of that name
 * exists. It then builds one set of default object attributes pointing at that layer and reuses it
 * for every object it adds. The geometry methods walk a list of loosely typed items, test each
 * against a fixed set of Grasshopper wrapper types, convert a match to its RhinoCommon geometry
 * and add it; items of any other type add nothing. The overload taking a render material also
 * registers that material with the document and assigns it to each newly added object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Render;

namespace RENRITIA
{
    /// <summary>
    /// Has no fields, so calls share no state; each method reads RhinoDoc.ActiveDoc afresh and
    /// writes into whichever document is active at that moment.
    /// </summary>
    public class DM_Bake
    {
        public DM_Bake()
        {
        }

        /// <summary>
        /// For example, a list holding a GH_Mesh and a GH_Point baked to "Walls" yields one mesh
        /// object and one point object on that layer, and the layer is created first if it is
        /// absent.
        /// </summary>
        public void BakeGeometry(List<object> geoList, string layerName)
        {
            RhinoDoc activeDoc = RhinoDoc.ActiveDoc;

            // Determine the layer index
            int layerIndex = 0;
            // FindName returns null when no layer matches, which sends control to the branch that
            // creates the layer; when one matches, the lookup is repeated to read its index.
            if (activeDoc.Layers.FindName(layerName) != null)
            {
                layerIndex = activeDoc.Layers.FindName(layerName).Index;
            }
            else
            {
                // The index returned for the new layer is what the attributes point at, so objects
                // land on the layer just created.
                layerIndex = activeDoc.Layers.Add(layerName, Color.Black);
            }

            // Create default attributes and set the layer
            ObjectAttributes attributes = activeDoc.CreateDefaultAttributes();
            // A single attributes instance is built once and passed to every Add call below, so
            // all baked items share the same layer and default settings.
            attributes.LayerIndex = layerIndex;

            // Bake and add the object to the Rhino document
            Guid objID = Guid.Empty;
            // The type tests are separate if statements rather than an else chain; an item that
            // matches none of them is passed over without adding anything.
            foreach (var b in geoList)
            {
                if (b is GH_Box)
                {
                    Box hostBox = new Box();
                    // Boxes use the primary conversion only, unlike the secondary conversions used
                    // for the other types.
                    GH_Convert.ToBox_Primary(b, ref hostBox);
                    objID = activeDoc.Objects.AddBox(hostBox, attributes);
                }

                if (b is GH_Brep)
                {
                    Brep brep = new Brep();
                    GH_Convert.ToBrep(b, ref brep, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddBrep(brep, attributes);
                }

                // Surfaces are converted to a Brep and added as a Brep object, the same path as
                // GH_Brep.
                if (b is GH_Surface)
                {
                    Brep brep = new Brep();
                    GH_Convert.ToBrep(b, ref brep, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddBrep(brep, attributes);
                }

                if (b is GH_SubD)
                {
                    SubD subd = new SubD();
                    GH_Convert.ToSubD_Secondary(b, ref subd);
                    objID = activeDoc.Objects.AddSubD(subd, attributes);
                }

                if (b is GH_Mesh)
                {
                    Mesh mesh = new Mesh();
                    GH_Convert.ToMesh(b, ref mesh, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddMesh(mesh, attributes);
                }

                if (b is GH_Point)
                {
                    Point3d hostPoint = new Point3d();
                    GH_Convert.ToPoint3d(b, ref hostPoint, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddPoint(hostPoint, attributes);
                }

                if (b is GH_Line)
                {
                    Line line = new Line();
                    GH_Convert.ToLine(b, ref line, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddLine(line, attributes);
                }

                if (b is GH_Circle)
                {
                    Circle circle = new Circle();
                    GH_Convert.ToCircle(b, ref circle, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddCircle(circle, attributes);
                }

                if (b is GH_Curve)
                {
                    // Curve is an abstract reference type, so it starts as null and the converter
                    // supplies the instance through the ref argument.
                    Curve curve = default;
                    GH_Convert.ToCurve(b, ref curve, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddCurve(curve, attributes);
                }

                if (b is DM_Text)
                {
                    GH_Convert.ToGeometricGoo(b);
                    DM_Text dmT = (DM_Text)b;
                    // A fresh DM_Text is created only to call ToText3d on the cast item, and the
                    // text that call returns is what gets added.
                    objID = activeDoc.Objects.AddText(new DM_Text().ToText3d(dmT), attributes);
                }
            }
        }

        /// <summary>
        /// Follows the same layer resolution and type dispatch as the two-argument overload, and
        /// additionally attaches the given render material to each object it adds.
        /// </summary>
        public void BakeGeometry(List<object> geoList, string layerName, RenderMaterial renderMaterial)
        {
            RhinoDoc activeDoc = RhinoDoc.ActiveDoc;

            // Determine the layer index
            int layerIndex = 0;
            if (activeDoc.Layers.FindName(layerName) != null)
            {
                layerIndex = activeDoc.Layers.FindName(layerName).Index;
            }
            else
            {
                layerIndex = activeDoc.Layers.Add(layerName, Color.Black);
            }

            // Add the RenderMaterial to the Rhino document if it doesn't already exist
            if (!activeDoc.RenderMaterials.Contains(renderMaterial))
            {
                // The Contains check means the material is added to the document only when it is
                // absent, so baking repeatedly with the same material does not register it twice.
                activeDoc.RenderMaterials.Add(renderMaterial);
            }

            // Create default attributes and set the layer
            ObjectAttributes attributes = activeDoc.CreateDefaultAttributes();
            attributes.LayerIndex = layerIndex;

            // Bake and add the object to the Rhino document
            Guid objID = Guid.Empty;
            foreach (var b in geoList)
            {
                if (b is GH_Box)
                {
                    Box hostBox = new Box();
                    GH_Convert.ToBox_Primary(b, ref hostBox);
                    objID = activeDoc.Objects.AddBox(hostBox, attributes);
                }

                if (b is GH_Brep)
                {
                    Brep brep = new Brep();
                    GH_Convert.ToBrep(b, ref brep, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddBrep(brep, attributes);
                }

                if (b is GH_Surface)
                {
                    Brep brep = new Brep();
                    GH_Convert.ToBrep(b, ref brep, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddBrep(brep, attributes);
                }

                if (b is GH_SubD)
                {
                    SubD subd = new SubD();
                    GH_Convert.ToSubD_Secondary(b, ref subd);
                    objID = activeDoc.Objects.AddSubD(subd, attributes);
                }

                if (b is GH_Mesh)
                {
                    Mesh mesh = new Mesh();
                    GH_Convert.ToMesh(b, ref mesh, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddMesh(mesh, attributes);
                }

                if (b is GH_Point)
                {
                    Point3d hostPoint = new Point3d();
                    GH_Convert.ToPoint3d(b, ref hostPoint, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddPoint(hostPoint, attributes);
                }

                if (b is GH_Line)
                {
                    Line line = new Line();
                    GH_Convert.ToLine(b, ref line, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddLine(line, attributes);
                }

                if (b is GH_Circle)
                {
                    Circle circle = new Circle();
                    GH_Convert.ToCircle(b, ref circle, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddCircle(circle, attributes);
                }

                if (b is GH_Curve)
                {
                    Curve curve = default;
                    GH_Convert.ToCurve(b, ref curve, GH_Conversion.Secondary);
                    objID = activeDoc.Objects.AddCurve(curve, attributes);
                }

                if (b is DM_Text dmTExtra)
                {
                    GH_Convert.ToGeometricGoo(b);
                    DM_Text dmT = dmTExtra;
                    objID = activeDoc.Objects.AddText(new DM_Text().ToText3d(dmT), attributes);
                }

                // Assign the render material to the baked object
                var rhObject = activeDoc.Objects.FindId(objID);
                // The lookup uses the id stored by the Add calls above, and the material is
                // assigned only when that id resolves to an object in the document.
                if (rhObject != null)
                {
                    rhObject.RenderMaterial = renderMaterial;
                    // CommitChanges writes the modified object back to the document; without it
                    // the new RenderMaterial would not be applied to the baked object.
                    rhObject.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Hatches arrive already as RhinoCommon geometry, so no type dispatch or conversion is
        /// needed; only the layer resolution and attribute setup are repeated here.
        /// </summary>
        public void BakeHatch(List<Hatch> hatchList, string layerName)
        {
            RhinoDoc activeDoc = RhinoDoc.ActiveDoc;

            // Determine the layer index
            int layerIndex = 0;
            if (activeDoc.Layers.FindName(layerName) != null)
            {
                layerIndex = activeDoc.Layers.FindName(layerName).Index;
            }
            else
            {
                layerIndex = activeDoc.Layers.Add(layerName, Color.Black);
            }

            // Create default attributes and set the layer
            ObjectAttributes attributes = activeDoc.CreateDefaultAttributes();
            attributes.LayerIndex = layerIndex;

            // Bake and add the object to the Rhino document
            Guid objID = Guid.Empty;
            foreach (Hatch a in hatchList)
            {
                // Each hatch is added as is, with the same shared attributes, so every hatch in
                // the list lands on the resolved layer.
                objID = activeDoc.Objects.AddHatch(a, attributes);
            }
        }
    }
}
