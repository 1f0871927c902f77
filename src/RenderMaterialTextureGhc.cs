/*
 * Grasshopper component that copies an input render material and, on request, assigns textures
 * made from an input bitmap to its diffuse, transparency, bump and environment slots. Diffuse and
 * transparency share one texture, made from a 32-bit ARGB clone in which black becomes
 * transparent. Bump and environment share another, made from the bitmap as given. Within a group
 * that is applied, the unchosen slot is reset from the input material's texture for that usage, or
 * cleared. Outputs are the material XML, the material, the bitmap wrapper and the bump/environment
 * texture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Render;

namespace RENRITIA.DMComponent
{
    public class RenderMaterialTextureGhc : GH_Component
    {
        #region Common
        public RenderMaterialTextureGhc()
            : base("渲染材质贴图", "RMTexture",
                "Create bitmap texture material",
                "DM", "渲染")
        { }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion

        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("渲染材质", "RM", "Rander Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddBooleanParameter("漫反", "D", "True = Diffuse map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("透明", "T", "True = Transparency map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("凹凸", "B", "True = Bump map. Bump texture only visible under Rendered view mode.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("环境", "E", "True = Environment map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("加载", "A", "True = Add texture to material", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("M", "M", "RenderMaterial.Xml. Use for 'Custom Preview'.", GH_ParamAccess.list);
            pManager.AddGenericParameter("材质", "R", "Rhino.Render.RenderMaterial. Use for rhino file", GH_ParamAccess.list);
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item);
            pManager.AddGenericParameter("贴图", "RT", "RenderTexture", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Get Input
            RenderMaterial renderMatIn = null;
            // bmpIn starts null, so the branch below always runs and wraps whatever input 1 gave,
            // which is null when the optional bitmap is unconnected.
            DM_Bitmap bmpIn = null;
            Bitmap bmpOr = null;
            bool diff = false, tran = false, bump = false, env = false, add = false;
            // Without a render material the solve ends with no outputs; the boolean inputs all
            // have defaults, so they normally resolve.
            if (!DA.GetData(0, ref renderMatIn)) return;
            if (bmpIn == null)
            {
                DA.GetData(1, ref bmpOr);
                bmpIn = new DM_Bitmap(bmpOr);
            }
            if (!DA.GetData(2, ref diff)) return;
            if (!DA.GetData(3, ref tran)) return;
            if (!DA.GetData(4, ref bump)) return;
            if (!DA.GetData(5, ref env)) return;
            if (!DA.GetData(6, ref add)) return;

            //Prepare
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            //XML
            RenderMaterial newRenderMat = (RenderMaterial)renderMatIn.MakeCopy();
            //Texture
            RenderTexture newRenderTexture = null;

            // Slot names are read from the input material and used to address the matching
            // children on the copy.
            var TextureChildSlotName_diff = renderMatIn.TextureChildSlotName(RenderMaterial.StandardChildSlots.Diffuse);
            var TextureChildSlotName_tran = renderMatIn.TextureChildSlotName(RenderMaterial.StandardChildSlots.Transparency);
            var TextureChildSlotName_bump = renderMatIn.TextureChildSlotName(RenderMaterial.StandardChildSlots.Bump);
            var TextureChildSlotName_env = renderMatIn.TextureChildSlotName(RenderMaterial.StandardChildSlots.Environment);

            //Set
            if (add && bmpIn != null && bmpIn.Bmp != null)
            {
                // With add on and a bitmap present but no channel chosen, the unmodified input
                // material is output instead of the copy.
                if (!diff && !tran && !bump && !env)
                    newRenderMat = renderMatIn;
                else
                {
                    // Example with only diff true: the first group puts the keyed texture in the
                    // diffuse slot and refills or clears transparency. The second group is
                    // skipped, so bump and environment keep whatever the copy already held, and
                    // newRenderTexture stays null, which makes output RT null.
                    var bmp = bmpIn.Bmp;
                    //漫反射 透明度
                    if (diff | tran)
                    {
                        // Cloning to Format32bppArgb gives the bitmap an alpha channel, and
                        // MakeTransparent then turns exact black pixels transparent: a pixel of
                        // (0,0,0) ends with alpha 0, while (1,1,1) stays opaque.
                        Bitmap bitmap1 = bmp.Clone(
                            new Rectangle(0, 0, bmp.Width, bmp.Height),
                            PixelFormat.Format32bppArgb);
                        bitmap1.MakeTransparent(Color.Black);
                        // This one texture object goes into both the diffuse and the transparency
                        // slot when both flags are set.
                        RenderTexture textureRender1 = RenderTexture.NewBitmapTexture(bitmap1, doc);
                        if (diff)
                        {
                            newRenderMat.SetChild(textureRender1, TextureChildSlotName_diff);
                            newRenderMat.SetChildSlotOn(TextureChildSlotName_diff, true, RenderContent.ChangeContexts.Ignore);
                        }
                        // When only transparency was chosen, the diffuse slot is refilled from the
                        // input's diffuse texture if one exists, otherwise set to null. In both
                        // cases the slot is switched on, and a fetched texture is disposed once
                        // assigned.
                        if (!diff)
                        {
                            var caozuo = renderMatIn.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Diffuse);
                            if (caozuo != null)
                            {
                                newRenderMat.SetChild(caozuo, TextureChildSlotName_diff);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_diff, true, RenderContent.ChangeContexts.Ignore);
                                caozuo.Dispose();
                            }
                            if (caozuo == null)
                            {
                                RenderTexture textureRender = null;
                                newRenderMat.SetChild(textureRender, TextureChildSlotName_diff);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_diff, true, RenderContent.ChangeContexts.Ignore);
                            }
                        }
                        if (tran)
                        {
                            newRenderMat.SetChild(textureRender1, TextureChildSlotName_tran);
                            newRenderMat.SetChildSlotOn(TextureChildSlotName_tran, true, RenderContent.ChangeContexts.Ignore);
                        }
                        // Mirror of the diffuse case: with only diffuse chosen, the transparency
                        // slot is refilled from the input's transparency texture or set to null.
                        if (!tran)
                        {
                            var caozuo = renderMatIn.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Transparency);
                            if (caozuo != null)
                            {
                                newRenderMat.SetChild(caozuo, TextureChildSlotName_tran);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_tran, true, RenderContent.ChangeContexts.Ignore);
                                caozuo.Dispose();
                            }
                            if (caozuo == null)
                            {
                                RenderTexture textureRender = null;
                                newRenderMat.SetChild(textureRender, TextureChildSlotName_tran);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_tran, true, RenderContent.ChangeContexts.Ignore);
                            }
                        }
                    }
                    //凹凸 环境
                    if (bump | env)
                    {
                        // Bump and environment use the original bitmap without black keying; this
                        // texture is also what output RT returns.
                        newRenderTexture = RenderTexture.NewBitmapTexture(bmp, doc);
                        if (bump)
                        {
                            newRenderMat.SetChild(newRenderTexture, TextureChildSlotName_bump);
                            newRenderMat.SetChildSlotOn(TextureChildSlotName_bump, true, RenderContent.ChangeContexts.Ignore);
                        }
                        // Same refill-or-clear rule for the bump slot when only environment was
                        // chosen.
                        if (!bump)
                        {
                            var caozuo = renderMatIn.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Bump);
                            if (caozuo != null)
                            {
                                newRenderMat.SetChild(caozuo, TextureChildSlotName_bump);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_bump, true, RenderContent.ChangeContexts.Ignore);
                                caozuo.Dispose();
                            }
                            if (caozuo == null)
                            {
                                RenderTexture textureRender = null;
                                newRenderMat.SetChild(textureRender, TextureChildSlotName_bump);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_bump, true, RenderContent.ChangeContexts.Ignore);
                            }
                        }
                        if (env)
                        {
                            newRenderMat.SetChild(newRenderTexture, TextureChildSlotName_env);
                            newRenderMat.SetChildSlotOn(TextureChildSlotName_env, true, RenderContent.ChangeContexts.Ignore);
                        }
                        // Same refill-or-clear rule for the environment slot when only bump was
                        // chosen.
                        if (!env)
                        {
                            var caozuo = renderMatIn.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Environment);
                            if (caozuo != null)
                            {
                                newRenderMat.SetChild(caozuo, TextureChildSlotName_env);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_env, true, RenderContent.ChangeContexts.Ignore);
                                caozuo.Dispose();
                            }
                            if (caozuo == null)
                            {
                                RenderTexture textureRender = null;
                                newRenderMat.SetChild(textureRender, TextureChildSlotName_env);
                                newRenderMat.SetChildSlotOn(TextureChildSlotName_env, true, RenderContent.ChangeContexts.Ignore);
                            }
                        }
                    }
                }
            }
            // With add false every other input is ignored and the input material passes through.
            // With add true but no bitmap, the unchanged copy is what gets output.
            if (!add)
                newRenderMat = renderMatIn;
            //Out
            DA.SetData(0, newRenderMat.Xml);
            DA.SetData(1, newRenderMat);
            DA.SetData(2, bmpIn);
            DA.SetData(3, newRenderTexture);
        }
        #endregion

        /// <summary>
        /// No icon image is supplied.
        /// </summary>
        protected override Bitmap Icon => null;
        /// <summary>
        /// Fixed identifier Grasshopper uses to match saved instances of this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8EE947D4-BE59-43F2-9BF6-8D673132CBCD");
    }
}
