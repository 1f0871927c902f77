/*
 * Builds ready-made Rhino materials in three ways. Legacy Material objects are filled in code with
 * fixed colour, reflectivity, transparency and shine values. RenderMaterial objects are loaded
 * from .rmtl library files under the user's roaming application-data folder. Physically based
 * RenderMaterials are configured in code. Every file-based method probes the en-US localization
 * path with File.Exists and, when that file is absent, takes the zh-CN path without a second
 * check. The class keeps no state and each method builds its result from scratch, so callers may
 * use them in any order; the PBR methods read RhinoDoc.ActiveDoc when they rebuild the material.
 */
using System;
using System.IO;
using System.Drawing;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.FileIO;
using Rhino.Input.Custom;

namespace RENRITIA
{
    /// <summary>
    /// Stateless factory with no fields: an instance is only a handle for calling the material
    /// methods, and one instance can be reused for any number of calls.
    /// </summary>
    public class DM_Material
    {
        /// <summary>
        /// Nothing to initialise, because each method creates and returns its own object.
        /// </summary>
        public DM_Material() { }

        /// <summary>
        /// Changes only Transparency on a new Material, so the name, colours, reflectivity and
        /// shine all stay at the defaults a new Material has. The value 100.0 is written as is,
        /// with no clamping in this method.
        /// </summary>
        public Rhino.DocObjects.Material Trasparent100()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Transparency = 100.0;
            return material;
        }

        /// <summary>
        /// Matte light-grey material with no environment map or texture. Diffuse and reflection
        /// colours are both 225 grey, reflectivity is low (0.2) and glossiness high (0.8). Shine is
        /// not set here, so it keeps the Material default.
        /// </summary>
        public Rhino.DocObjects.Material Plaster()
        {

            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Plaster";
            material.ReflectionColor = Color.FromArgb(225, 225, 225);
            material.DiffuseColor = Color.FromArgb(225, 225, 225);
            // Black ambient and emission colours mean the material adds no self-lit colour of its
            // own; the same pair appears in most methods below.
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(0, 0, 0);
            material.Reflectivity = 0.2;
            material.ReflectionGlossiness = 0.8;
            material.Transparency = 0;
            return material;

        }



        /// <summary>
        /// Reflective metal with a white diffuse colour under a mid-grey (150) reflection colour,
        /// reflectivity 0.9, low glossiness 0.2 and Shine 20, plus an environment image taken from
        /// the user's Rhino localization folder.
        /// </summary>
        public Rhino.DocObjects.Material Brass()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Brass";
            material.ReflectionColor = Color.FromArgb(150, 150, 150);

            material.DiffuseColor = Color.FromArgb(255, 255, 255);
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(0, 0, 0);
            material.Reflectivity = 0.9;
            material.ReflectionGlossiness = 0.2;
            material.Transparency = 0;
            material.Shine = 20;

            // GetFolderPath gives the roaming application-data folder. Each suffix below starts
            // with a backslash, so plain string concatenation produces a full Windows path.
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            
            // File.Exists returns false rather than throwing for a missing or malformed path, so
            // this test only chooses between the two language folders. For example, when only the
            // zh-CN content is installed, the en-US probe fails and env becomes the zh-CN path.
            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\polished_gold.jpg"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\polished_gold.jpg";
            }
            else 
            {

                // This path gets no existence check of its own; it is taken whenever the en-US
                // file is missing.
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Environment Maps\polished_gold.jpg";
            }

            // Both branches replace env, which first held the bare folder, with a full image path.
            // By this line env therefore always names a file, never the folder.
            material.SetEnvironmentTexture(env);

            return material;

        }

        /// <summary>
        /// Same layout as Brass, but with a grey (150) diffuse colour instead of white, Shine 10
        /// and a different environment image; reflectivity and glossiness match Brass.
        /// </summary>
        public Rhino.DocObjects.Material Steel()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Steel";
            material.ReflectionColor = Color.FromArgb(150, 150, 150);
            material.DiffuseColor = Color.FromArgb(150, 150, 150);
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(0, 0, 0);
            material.Reflectivity = 0.9;
            material.ReflectionGlossiness = 0.2;
            material.Transparency = 0;
            material.Shine = 10;

            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            // The language choice works exactly as in Brass; only the image file name differs.
            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\sunroom 2.png"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\sunroom 2.png";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Environment Maps\sunroom 2.png";
            }

            material.SetEnvironmentTexture(env);

            return material;

        }

        /// <summary>
        /// Medium-reflective metal: reflectivity and glossiness are both 0.5 and the reflection
        /// colour (100) is darker than the white diffuse. Shine is 40, the highest of Brass, Steel
        /// and Iron, and a different environment image is used.
        /// </summary>
        public Rhino.DocObjects.Material Iron()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Iron";
            material.ReflectionColor = Color.FromArgb(100, 100, 100);
            material.DiffuseColor = Color.FromArgb(255, 255, 255);
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(0, 0, 0);
            material.Reflectivity = 0.5;
            material.ReflectionGlossiness = 0.5;
            material.Transparency = 0;
            material.Shine = 40;
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\brushed_silver.jpg"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\brushed_silver.jpg";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Environment Maps\brushed_silver.jpg";
            }

            material.SetEnvironmentTexture(env);

            return material;

        }

        /// <summary>
        /// Mostly transparent reflective material: Transparency 0.9 and Reflectivity 0.9 with white
        /// reflection and diffuse colours, a faint 10-grey emission, Shine 30 and Fresnel
        /// reflections turned on.
        /// </summary>
        public Rhino.DocObjects.Material Glass()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Glass";
            material.ReflectionColor = Color.FromArgb(255, 255, 255);
            material.DiffuseColor = Color.FromArgb(255, 255, 255);
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(10, 10, 10);
            material.Reflectivity = 0.9;
            material.ReflectionGlossiness = 0.1;
            material.Transparency = 0.9;
            // Two separate indices are set: IndexOfRefraction 1.52 for transmitted light, and
            // FresnelIndexOfRefraction 1.68 two lines down, which feeds the Fresnel reflections
            // enabled in between.
            material.IndexOfRefraction = 1.52;
            material.FresnelReflections = true;
            material.FresnelIndexOfRefraction = 1.68;
            material.Shine = 30;

            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\fluorescent_tube.bmp"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\fluorescent_tube.bmp";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Environment Maps\fluorescent_tube.bmp";
            }

            material.SetEnvironmentTexture(env);

            return material;

        }

        /// <summary>
        /// Semi-transparent grey material: Reflectivity 0.0, Transparency 0.6, a mid-grey (125)
        /// diffuse colour and a 20-grey emission, twice that of Glass. Shine is left at the
        /// default, but an environment image is still attached.
        /// </summary>
        public Rhino.DocObjects.Material XRay()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "XRay";
            material.ReflectionColor = Color.FromArgb(255, 255, 255);
            material.DiffuseColor = Color.FromArgb(125, 125, 125);
            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(20, 20, 20);
            material.Reflectivity = 0.0;
            material.ReflectionGlossiness = 0.25;
            material.Transparency = 0.6;
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            // The en-US/zh-CN choice follows the same rule as the other environment-mapped
            // methods.
            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\truesphere.jpg"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Environment Maps\truesphere.jpg";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Environment Maps\truesphere.jpg";
            }

            material.SetEnvironmentTexture(env);

            return material;

        }

        /// <summary>
        /// The only legacy method here that sets SpecularColor, and it attaches no environment map
        /// or texture. It uses a white diffuse and reflection colour, Reflectivity 0.2, glossiness
        /// 0.63, Shine 200 and a dark 20-grey specular colour.
        /// </summary>
        public Rhino.DocObjects.Material Plastic()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Plastic";
            material.DiffuseColor = Color.FromArgb(255, 255, 255);
            material.ReflectionColor = Color.FromArgb(255, 255, 255);
            

            material.AmbientColor = Color.FromArgb(0, 0, 0);
            material.EmissionColor = Color.FromArgb(0, 0, 0);
            material.Reflectivity = 0.2;
            material.ReflectionGlossiness = 0.63;
            material.Transparency = 0;
            material.Shine = 200;
            // SpecularColor is assigned after Shine; the two are independent property writes, so
            // their order has no effect.
            material.SpecularColor = Color.FromArgb(20, 20, 20);



            return material;

        }


        /// <summary>
        /// Uses the same colours, reflectivity and glossiness as Plaster, with Shine 0 and no
        /// EmissionColor assignment. Instead of an environment map, it attaches a wood image from
        /// the Render Content textures folder as a bitmap texture.
        /// </summary>
        public Rhino.DocObjects.Material Wood()
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.Name = "Wood";
            material.ReflectionColor = Color.FromArgb(225, 225, 225);
            material.DiffuseColor = Color.FromArgb(225, 225, 225);
            material.AmbientColor = Color.FromArgb(0, 0, 0);

            material.Reflectivity = 0.2;
            material.ReflectionGlossiness = 0.8;
            material.Transparency = 0;
            material.Shine = 0;
            // A fresh Texture is created and given only a file reference, so mapping and all other
            // texture settings stay at their defaults.
            Texture texture = new Texture();

            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Textures\ScotsPine.png"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Textures\ScotsPine.png";
            }
            else
            {

                // Both the folder name and the file name in the zh-CN fallback are localized, so
                // the whole path differs from the en-US one, not just the language folder.
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\纹理\苏格兰松木纹.png";
            }

            // CreateFromFullPath receives the complete path assembled above, not a path relative
            // to the folder.
            texture.FileReference = Rhino.FileIO.FileReference.CreateFromFullPath(env);
            // The texture is registered in the material's Bitmap slot; nothing else about the
            // material changes after this call.
            material.SetTexture(texture, TextureType.Bitmap);




            return material;

        }


        /// <summary>
        /// Loads a finished RenderMaterial from an .rmtl library file instead of building one in
        /// code. Every RhinoRenderMaterial method below follows the same three steps: pick the
        /// en-US or zh-CN file, call RenderContent.LoadFromFile, then cast the result to
        /// RenderMaterial. Nothing is cached, so each call reads the file again.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialWhiteMatte()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\White Matte.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\White Matte.rmtl";
            }
            else
            {

                // The fallback file name is localized as well as the language folder.
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\白色 - 消光.rmtl";
            }

            // LoadFromFile is declared to return the general RenderContent type, which is why the
            // next line casts.
            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            // The explicit cast passes null through unchanged. If the file holds content that is
            // not a material, the cast throws InvalidCastException.
            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// In the en-US tree the file sits in a Glass subfolder. The zh-CN branch localizes that
        /// subfolder and the file name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialClearGlass()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Glass\Clear Glass.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Glass\Clear Glass.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\玻璃\透明玻璃.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);


            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// In the zh-CN branch only the Plastic folder name is localized; the file name stays in
        /// English, unlike the White Matte and Clear Glass fallbacks.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialBlackOpaquePlastic()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Black Opaque Plastic.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Black Opaque Plastic.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\塑料\Black Opaque Plastic.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Uses the same Plastic folder pattern as the black variant: a localized folder with an
        /// English file name in the fallback.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialNavyBlueOpaquePlastic()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Navy Blue Opaque Plastic.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Navy Blue Opaque Plastic.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\塑料\Navy Blue Opaque Plastic.rmtl";
            }


            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Same Plastic folder pattern as the other opaque plastics; only the colour word in the
        /// file name changes.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialUltraBlueOpaquePlastic()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Ultra Blue Opaque Plastic.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Ultra Blue Opaque Plastic.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\塑料\Ultra Blue Opaque Plastic.rmtl";
            }

          
            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Last of the four Plastic-folder loaders; the fallback again keeps the English file name
        /// under the localized folder.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialGrayOpaquePlastic()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Gray Opaque Plastic.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plastic\Gray Opaque Plastic.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\塑料\Gray Opaque Plastic.rmtl";
            }


        
            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// The en-US path goes two subfolders deep, Metal then Burnished. The zh-CN fallback
        /// localizes both folders and the file name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialBurnishedPlatinum()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Burnished\Burnished Platinum.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Burnished\Burnished Platinum.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\金属\沙丁\沙丁 铂.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Shares the Metal\Polished subfolder with the brass and stainless-steel loaders that
        /// follow. Each zh-CN name is localized separately, so changing one path does not change
        /// the others.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialPolishedGold()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Gold.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Gold.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\金属\抛光\抛光 金.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }



        /// <summary>
        /// Same Metal\Polished location as the gold loader, with its own localized fallback file
        /// name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialPolishedBrass()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Brass.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Brass.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\金属\抛光\抛光 铜.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Third loader in the Metal\Polished folder; the existence test and the cast behave
        /// exactly as in the other loaders.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialPolishedStainlessSteel()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Stainless Steel.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Polished\Polished Stainless Steel.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\金属\抛光\抛光 不锈钢.rmtl";
            }


            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Reads from a Metal\Matte subfolder rather than Metal\Polished; the fallback localizes
        /// both folder levels and the file name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialMatteSteel()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Matte\Matte Steel.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Metal\Matte\Matte Steel.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\金属\无光泽\无光泽 钢.rmtl";
            }


    
            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// First of four loaders reading from the Plaster folder. These are separate from the
        /// code-built Plaster method above, which creates a legacy Material instead of loading a
        /// file.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialAncientWhitePlaster()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Ancient White Plaster.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Ancient White Plaster.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\石膏\古老白石膏.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Same Plaster folder as the previous loader; only the file names differ in each language.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialClassicGrayPlaster()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Classic Gray Plaster.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Classic Gray Plaster.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\石膏\经典灰石膏.rmtl";
            }


            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }


        /// <summary>
        /// Same Plaster-folder pattern; the zh-CN fallback uses its own localized file name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialWaterPlaster()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Water Plaster.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\Water Plaster.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\石膏\水石膏.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Last Plaster-folder loader, following the same probe-then-load steps.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialWhitePlaster()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\White Plaster.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Plaster\White Plaster.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\石膏\白石膏.rmtl";
            }

            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Loads from the Wood folder. The en-US file name is written in lower case after its first
        /// word, and the fallback localizes both the folder and the file name.
        /// </summary>
        public Rhino.Render.RenderMaterial RhinoRenderMaterialAfricanTeakPolished()
        {
            string env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (File.Exists(env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Wood\African teak polished.rmtl"))
            {
                env = env + @"\McNeel\Rhinoceros\7.0\Localization\en-US\Render Content\Wood\African teak polished.rmtl";
            }
            else
            {

                env = env + @"\McNeel\Rhinoceros\7.0\Localization\zh-CN\Render Content\木纹\非洲柚木 抛光.rmtl";
            }


            Rhino.Render.RenderContent content = Rhino.Render.RenderContent.LoadFromFile(env);

            Rhino.Render.RenderMaterial Zmaterial = (Rhino.Render.RenderMaterial)content;

            return Zmaterial;
        }

        /// <summary>
        /// Builds a physically based material in code. It creates a fresh PBR RenderMaterial only
        /// to get its simulated legacy Material, edits that Material's PhysicallyBased view, then
        /// wraps the edited Material in a new RenderMaterial tied to the active document. The
        /// caller's colour becomes the base colour; the other PBR methods below follow the same
        /// steps with fixed values.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRCrystalGlass(System.Drawing.Color colour)
      {

            // NewContentFromTypeId is declared to return RenderContent, so the result is cast to
            // RenderMaterial to reach SimulatedMaterial.
            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            // The simulated Material obtained here is the object whose PBR properties are edited;
            // the RenderMaterial created above is not changed afterwards.
            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            // Color4f stores channels as floats from 0 to 1. For example, Color.FromArgb(255, 128,
            // 0) becomes about (1.0, 0.502, 0.0) with alpha 1.
            pbr.BaseColor = new Rhino.Display.Color4f(colour);
            // Opacity 0.0 makes the surface see-through, and OpacityIOR (1.66 here) sets the
            // refraction for light passing through. Specular 0.6 and Roughness 0.0 give strong,
            // sharp highlights.
            pbr.Opacity = 0.0;
            pbr.OpacityIOR = 1.66;
            pbr.Specular = 0.6;
            pbr.Roughness = 0.0;
            // pbr.Material hands back the Material carrying the edited values. FromMaterial builds
            // the returned RenderMaterial from it, so the content created on the first line is not
            // what the caller receives.
            Rhino.DocObjects.Material db = pbr.Material;
            // RhinoDoc.ActiveDoc is read at call time, so the result is associated with whichever
            // document is active then.
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            // The name is set on the rebuilt RenderMaterial after conversion, so it is the name
            // the caller sees.
            rh.Name = "PBR Crystal Glass";
            return rh;

        }

        /// <summary>
        /// Same see-through, smooth recipe as crystal glass, but with no base colour set (so it
        /// keeps the default), Metallic 0.0 set explicitly, a lower Specular of 0.25 and OpacityIOR
        /// 1.309.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRIce()
        {

            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            pbr.Opacity = 0.0;
            pbr.OpacityIOR = 1.309;
            pbr.Roughness = 0.0;
            pbr.Metallic = 0.0;
            pbr.Specular = 0.25;
            Rhino.DocObjects.Material db = pbr.Material;
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            rh.Name = "PBR Ice";
            return rh;

        }

        /// <summary>
        /// Identical to PBRIce in every value except OpacityIOR, which is 1.333.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRWater()
        {
            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            pbr.Opacity = 0.0;
            pbr.OpacityIOR = 1.333;
            pbr.Roughness = 0.0;
            pbr.Metallic = 0.0;
            pbr.Specular = 0.25;
            Rhino.DocObjects.Material db = pbr.Material;
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            rh.Name = "PBR Water";
            return rh;
        }

        /// <summary>
        /// Uses the water and ice settings with OpacityIOR 1.356, plus a fixed amber base colour.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRWhisky()
        {
            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            // Color.FromArgb(255, 210, 3) has alpha 255 and converts to roughly (1.0, 0.824,
            // 0.012) as floats.
            pbr.BaseColor = new Rhino.Display.Color4f(Color.FromArgb(255, 210, 3));
            pbr.Opacity = 0.0;
            pbr.OpacityIOR = 1.356;
            pbr.Roughness = 0.0;
            pbr.Metallic = 0.0;
            pbr.Specular = 0.25;
            Rhino.DocObjects.Material db = pbr.Material;
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            rh.Name = "PBR Whisky";
            return rh;
        }

        /// <summary>
        /// Opaque version of the recipe: Opacity 1.0 with a smooth, non-metallic white base and
        /// Specular 0.25. OpacityIOR is left at its default here.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRTableWhite()
        {
            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            pbr.BaseColor = new Rhino.Display.Color4f(Color.White);
            pbr.Opacity = 1.0;
            pbr.Roughness = 0.0;
            pbr.Metallic = 0.0;
            pbr.Specular = 0.25;
            Rhino.DocObjects.Material db = pbr.Material;
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            rh.Name = "PBR Table White";
            return rh;
        }

        /// <summary>
        /// Same as PBRTableWhite except for the black base colour; every other value matches.
        /// </summary>
        public Rhino.Render.RenderMaterial PBRTableBlack()
        {
            Rhino.Render.RenderMaterial material = (Rhino.Render.RenderMaterial)Rhino.Render.RenderContentType.NewContentFromTypeId(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType);

            Rhino.DocObjects.Material rm = material.SimulatedMaterial(Rhino.Render.RenderTexture.TextureGeneration.Allow);
            Rhino.DocObjects.PhysicallyBasedMaterial pbr = rm.PhysicallyBased;
            pbr.BaseColor = new Rhino.Display.Color4f(Color.Black);
            pbr.Opacity = 1.0;
            pbr.Roughness = 0.0;
            pbr.Metallic = 0.0;
            pbr.Specular = 0.25;
            Rhino.DocObjects.Material db = pbr.Material;
            Rhino.Render.RenderMaterial rh = Rhino.Render.RenderMaterial.FromMaterial(db, Rhino.RhinoDoc.ActiveDoc);
            rh.Name = "PBR Table Black";
            return rh;
        }


    }
}
