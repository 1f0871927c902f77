/*
 * Copies an input Rhino material and assigns a bitmap to its diffuse, transparency, bump or
 * environment texture slots, as chosen by boolean inputs. Diffuse and transparency share one
 * 32-bit ARGB copy of the bitmap, in which a menu toggle can make black pixels transparent. Bump
 * and environment share a render texture built from the unmodified bitmap, which is also the
 * second output. Within a processed pair, a slot that is not selected keeps the texture already on
 * the input material, or receives the new texture disabled. When Run is false, the input material
 * passes through unchanged.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Rhino.DocObjects;
using Rhino;
using Rhino.Collections;
using Rhino.UI;



namespace RENRITIA.DMComponent
{
    [Obsolete]
    public class DisplayTextureGhcOB : GH_Component
    {
        public DisplayTextureGhcOB()
          : base("显示材质贴图", "DisTexture", "Proceed bitmap as texture add to Display Material. Note: bump texture only visible under Rendered view mode.", "DM", "显示")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Flipped by the context menu item; each click inverts it and re-solves.
        /// </summary>
        private bool blackTrans_ON = false;

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            //黑色像素变透明
            ToolStripMenuItem blackTrans = new ToolStripMenuItem();
            blackTrans.Text = "黑色像素->透明";
            // Shows a checkmark when the toggle is on at the moment the menu opens.
            blackTrans.Checked = blackTrans_ON;
            blackTrans.Click += delegate
            {
                blackTrans_ON = !blackTrans_ON;
                ExpireSolution(true);
            };
            menu.Items.Add(blackTrans);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item).Optional = false;
            // Optional; with Run true but no bitmap, the output is the unmodified copy made below.
            pManager.AddGenericParameter("位图", "B", "Bitmap", GH_ParamAccess.item).Optional = true;
            pManager.AddBooleanParameter("漫反", "D", "True = Diffuse map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("透明", "O", "True = Opacity map", GH_ParamAccess.item, false);
            // Shares the nickname "B" with the bitmap input, so the two are told apart by
            // position.
            pManager.AddBooleanParameter("凹凸", "B", "True = Bump map. Bump texture only visible under Rendered view mode.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("环境", "E", "True = Environment map", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("加载", "A", "True = Add texture to material", GH_ParamAccess.item, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("材质", "M", "DocObjects.Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("贴图", "RT", "RenderTexture", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            Rhino.DocObjects.Material materialIn = null;
            System.Drawing.Bitmap textureMap = null;
            Boolean diffuse = false;
            Boolean opacity = false;
            Boolean bump = false;
            Boolean environment = false;
            Boolean run = false;

            if (!DA.GetData(0, ref materialIn)) { return; }
            DA.GetData<Bitmap>(1, ref textureMap);
            if (!DA.GetData(2, ref diffuse)) { return; }
            if (!DA.GetData(3, ref opacity)) { return; }
            if (!DA.GetData(4, ref bump)) { return; }
            if (!DA.GetData(5, ref environment)) { return; }
            if (!DA.GetData(6, ref run)) { return; }

            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            Rhino.Render.RenderTexture textureOut = null;
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            // Works on a copy, so SetTexture calls do not change the incoming material; the later
            // branches swap the input material itself back in when nothing is to be applied.
            material.CopyFrom(materialIn);

            if (run && textureMap != null)
            {
                // Run is on and a bitmap is present, but no slot is selected, so the input
                // material is passed straight through.
                if ((!diffuse) && (!opacity) && (!bump) && (!environment))
                    {material = materialIn;}
                else
                {
                    if (diffuse | opacity)
                    {
                        // Cloning to 32bppArgb guarantees an alpha channel, which MakeTransparent
                        // and the transparency map need even when the source bitmap has none.
                        Bitmap alpha32a = (textureMap.Clone(new Rectangle(0, 0, textureMap.Width, textureMap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb));

                        if (blackTrans_ON)
                            alpha32a.MakeTransparent(Color.Black);

                        Rhino.Render.RenderTexture textureSampler = Rhino.Render.RenderTexture.NewBitmapTexture(alpha32a, doc);
                        Rhino.DocObjects.Texture textureSim = new Rhino.DocObjects.Texture();
                        // The render texture's simulation provides a DocObjects.Texture that a
                        // Material can hold; the Texture created on the line above is replaced at
                        // once.
                        textureSim = textureSampler.SimulatedTexture(Rhino.Render.RenderTexture.TextureGeneration.Disallow, -1, null).Texture();

                        if (diffuse)
                        {
                            textureSim.Enabled = true;
                            material.SetTexture(textureSim, Rhino.DocObjects.TextureType.Diffuse);
                        }
                        // With only opacity selected, the diffuse slot keeps the input's existing
                        // bitmap texture, re-enabled; if there is none, the new texture is set
                        // there but disabled.
                        if (!diffuse)
                        {
                            Rhino.DocObjects.Texture diffuseTexture = materialIn.GetBitmapTexture();
                            if (diffuseTexture != null)
                            {
                                diffuseTexture.Enabled = true;
                                material.SetTexture(diffuseTexture, Rhino.DocObjects.TextureType.Diffuse);
                                // Disposed only after SetTexture, so the material already holds
                                // the texture before the wrapper is released.
                                diffuseTexture.Dispose();
                            }
                            if (diffuseTexture == null)
                            {
                                textureSim.Enabled = false;
                                material.SetTexture(textureSim, Rhino.DocObjects.TextureType.Diffuse);
                            }
                        }

                        if (opacity)
                        {
                            textureSim.Enabled = true;
                            material.SetTexture(textureSim, Rhino.DocObjects.TextureType.Transparency);
                        }
                        // Mirrors the diffuse case: the input's transparency texture is kept, or
                        // the new texture is set disabled when there is none.
                        if (!opacity)
                        {
                            Rhino.DocObjects.Texture opacTexture = materialIn.GetTransparencyTexture();
                            if (opacTexture != null)
                            {
                                opacTexture.Enabled = true;
                                material.SetTexture(opacTexture, Rhino.DocObjects.TextureType.Transparency);
                                opacTexture.Dispose();
                            }
                            if (opacTexture == null)
                            {
                                textureSim.Enabled = false;
                                material.SetTexture(textureSim, Rhino.DocObjects.TextureType.Transparency);
                            }
                        }

                        // Released only once both the diffuse and transparency slots have been
                        // set.
                        textureSim.Dispose();
                    }

                    if (bump | environment)
                    {

                        // Built from the original bitmap, not the ARGB clone, so the
                        // black-to-transparent toggle never affects bump or environment maps; this
                        // is the RT output, which stays null when neither slot is selected.
                        textureOut = Rhino.Render.RenderTexture.NewBitmapTexture(textureMap, doc);
                        Rhino.DocObjects.Texture textureSim2 = new Rhino.DocObjects.Texture();
                        textureSim2 = textureOut.SimulatedTexture(Rhino.Render.RenderTexture.TextureGeneration.Disallow, -1, null).Texture();

                        if (bump)
                        {
                            textureSim2.Enabled = true;
                            material.SetTexture(textureSim2, Rhino.DocObjects.TextureType.Bump);
                        }
                        // Keeps the input's bump texture, or sets the new texture disabled,
                        // following the same rule as the diffuse and transparency slots.
                        if (!bump)
                        {
                            Rhino.DocObjects.Texture bumpTexture = materialIn.GetBumpTexture();
                            if (bumpTexture != null)
                            {
                                bumpTexture.Enabled = true;
                                material.SetTexture(bumpTexture, Rhino.DocObjects.TextureType.Bump);
                                bumpTexture.Dispose();
                            }
                            if (bumpTexture == null)
                            {
                                textureSim2.Enabled = false;
                                material.SetTexture(textureSim2, Rhino.DocObjects.TextureType.Bump);
                            }
                        }


                        if (environment)
                        {
                            textureSim2.Enabled = true;
                            material.SetTexture(textureSim2, Rhino.DocObjects.TextureType.Emap);
                        }
                        // The environment slot follows the same rule: the existing input texture
                        // is kept when present, otherwise the new texture is set disabled.
                        if (!environment)
                        {
                            Rhino.DocObjects.Texture enviroTexture = materialIn.GetEnvironmentTexture();
                            if (enviroTexture != null)
                            {
                                enviroTexture.Enabled = true;
                                material.SetTexture(enviroTexture, Rhino.DocObjects.TextureType.Emap);
                                enviroTexture.Dispose();
                            }
                            if (enviroTexture == null)
                            {
                                textureSim2.Enabled = false;
                                material.SetTexture(textureSim2, Rhino.DocObjects.TextureType.Emap);
                            }
                        }

                        textureSim2.Dispose();
                    }


                    // Commits only after every requested slot has been set, and only when at least
                    // one slot was selected.
                    material.CommitChanges();
                }
            }
            // Run false overrides everything above: the input material is output as is, and the
            // texture output stays null.
            if (!run)
                material = materialIn;

            DA.SetData(0, material);
            DA.SetData(1, textureOut);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("f8669132-e2a8-4c57-b97e-ea6b562e3f18");
    }
}
