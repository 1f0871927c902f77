/*
 * Serves icons as static Bitmap properties. Every property calls the same private helper, so all
 * of them return images of the same size and content, and none of them loads data from embedded
 * resources or files. The class keeps no state between calls.
 */
using System.Drawing;

namespace RENRITIA.Properties
{
    /// <summary>
    /// The component icons. The art is missing from the tree: each icon is a blank 24x24 placeholder.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Builds a new 24x24 bitmap on every call, in System.Drawing's default 32bpp ARGB format.
        /// Nothing is cached, so each property read allocates a separate GDI+ image that the caller
        /// owns and may dispose. Reading the same property twice gives two distinct objects, so
        /// comparing icons by reference never matches.
        /// </summary>
        private static Bitmap Blank() => new Bitmap(24, 24);

        /// <summary>
        /// Each property is expression-bodied, so every get runs Blank() again rather than
        /// returning a stored instance. To give one icon real art, replace its Blank() call; keep
        /// the 24x24 size that Grasshopper uses for component icons, since all the other properties
        /// produce that size.
        /// </summary>
        internal static Bitmap BmpBWBumpIcon => Blank();
        internal static Bitmap BmpBackgroundCleanIcon => Blank();
        internal static Bitmap BmpBySurfaceIcon => Blank();
        internal static Bitmap BmpColourInvertIcon => Blank();
        internal static Bitmap BmpCreateIcon => Blank();
        internal static Bitmap BmpDrawHeightMapIcon => Blank();
        internal static Bitmap BmpDrawIcon => Blank();
        internal static Bitmap BmpEdgeExtendIcon => Blank();
        internal static Bitmap BmpEdgeExtendSingleIcon => Blank();
        internal static Bitmap BmpEdgeGradientIcon => Blank();
        internal static Bitmap BmpEdgeGradientSingleIcon => Blank();
        internal static Bitmap BmpFiltersIcon => Blank();
        internal static Bitmap BmpFlipIcon => Blank();
        internal static Bitmap BmpMergeIcon => Blank();
        internal static Bitmap BmpParamIcon => Blank();
        internal static Bitmap BmpPlaneIcon => Blank();
        internal static Bitmap BmpReadIcon => Blank();
        internal static Bitmap BmpResizeIcon => Blank();
        internal static Bitmap BmpRotationIcon => Blank();
        internal static Bitmap BmpSaturationIcon => Blank();
        internal static Bitmap BmpSizeIcon => Blank();
        internal static Bitmap BmpSrfReliefMapIcon => Blank();
        internal static Bitmap BmpStackIcon => Blank();
        internal static Bitmap BmpTransformPolarIcon => Blank();
        internal static Bitmap BmpTransformSrfUVIcon => Blank();
        internal static Bitmap BmpTransparencyIcon => Blank();
        internal static Bitmap BmpWrapIcon => Blank();
        internal static Bitmap BrepBoxOnBaseIcon => Blank();
        internal static Bitmap BrepBySubDIcon => Blank();
        internal static Bitmap DisplayBitmapIcon => Blank();
        internal static Bitmap DisplayGeometryIcon => Blank();
        internal static Bitmap DisplayMaterialSimpleIcon => Blank();
        internal static Bitmap DisplayTextureIcon => Blank();
        internal static Bitmap DisplayTwoSidedIcon => Blank();
        internal static Bitmap EnvironmentBackdropIcon => Blank();
        internal static Bitmap IOCurrentFIleIcon => Blank();
        internal static Bitmap IOExportBitmapIcon => Blank();
        internal static Bitmap IOExportBrepIcon => Blank();
        internal static Bitmap IOExportMeshIcon => Blank();
        internal static Bitmap IOOpenFolderIcon => Blank();
        internal static Bitmap IOSave3dmIcon => Blank();
        internal static Bitmap LicenceIcon => Blank();
        internal static Bitmap LicenceUIDIcon => Blank();
        internal static Bitmap MeshHQByBrepIcon => Blank();
        internal static Bitmap RenderLightCreateIcon => Blank();
        internal static Bitmap RenderMaterialPBRCreateIcon => Blank();
        internal static Bitmap SurfaceConstructingCurvesIcon => Blank();
        internal static Bitmap SurfaceJoinIcon => Blank();
        internal static Bitmap SurfaceRecreateFromCurvesIcon => Blank();
        internal static Bitmap SurfaceReliefIcon => Blank();
        internal static Bitmap SurfaceSwapUVIcon => Blank();
        internal static Bitmap ViewAddIcon => Blank();
        internal static Bitmap ViewCameraOrbitIcon => Blank();
        internal static Bitmap ViewCaptureIcon => Blank();
    }
}
