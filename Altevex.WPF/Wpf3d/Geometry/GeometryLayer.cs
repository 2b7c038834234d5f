/*
 * Builds a frozen quad mesh of two triangles on the z = 0 plane, with normals along +z, covering
 * one rectangular layer of a larger base image. The base image is centred on the origin, y is
 * flipped so image rows grow downward, and pixel units are multiplied by baseScale.
 */
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d.Geometry
{
    public class GeometryLayer
    {
        public MeshGeometry3D mesh { get; private set; }

        /// <summary>
        /// Offsets are computed in integer arithmetic before scaling, so an odd base size is halved
        /// with truncation: baseWidth 101 gives -50, not -50.5. Example: base 200x100, a 50x30
        /// layer at (20,10) and scale 0.01 give x from -0.8 to -0.3 and y from 0.4 down to 0.1.
        /// </summary>
        public GeometryLayer(int baseWidth, int baseheight, int layerWidth, int layerHeight, int layerPosX, int layerPosY, float baseScale)
        {
            mesh = new MeshGeometry3D();
            Vector3DCollection normals = new Vector3DCollection();
            normals.Add(new Vector3D(0, 0, 1));
            normals.Add(new Vector3D(0, 0, 1));
            normals.Add(new Vector3D(0, 0, 1));
            normals.Add(new Vector3D(0, 0, 1));
            normals.Add(new Vector3D(0, 0, 1));
            normals.Add(new Vector3D(0, 0, 1));
            mesh.Normals = normals;
            Point3DCollection positions = new Point3DCollection();
            // Six vertices, one per triangle corner: vertex 3 repeats vertex 2 and vertex 5
            // repeats vertex 0.
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX) * baseScale, -(-baseheight / 2 + layerPosY) * baseScale, 0));
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX + layerWidth) * baseScale, -(-baseheight / 2 + layerPosY) * baseScale, 0));
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX + layerWidth) * baseScale, -(-baseheight / 2 + layerPosY + layerHeight) * baseScale, 0));
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX + layerWidth) * baseScale, -(-baseheight / 2 + layerPosY + layerHeight) * baseScale, 0));
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX) * baseScale, -(-baseheight / 2 + layerPosY + layerHeight) * baseScale, 0));
            positions.Add(new Point3D((-baseWidth / 2 + layerPosX) * baseScale, -(-baseheight / 2 + layerPosY) * baseScale, 0));
            mesh.Positions = positions;
            System.Windows.Media.Int32Collection indices = new System.Windows.Media.Int32Collection();
            // Both triangles, (0,2,1) and (3,5,4), wind counterclockwise when seen from +z,
            // matching the normals.
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);
            indices.Add(3);
            indices.Add(5);
            indices.Add(4);
            mesh.TriangleIndices = indices;
            System.Windows.Media.PointCollection textureCoordinates = new System.Windows.Media.PointCollection();
            // Texture (0,0) sits at the layer's top-left vertex, so the image stays upright
            // despite the y flip.
            textureCoordinates.Add(new System.Windows.Point(0, 0));
            textureCoordinates.Add(new System.Windows.Point(1, 0));
            textureCoordinates.Add(new System.Windows.Point(1, 1));
            textureCoordinates.Add(new System.Windows.Point(1, 1));
            textureCoordinates.Add(new System.Windows.Point(0, 1));
            textureCoordinates.Add(new System.Windows.Point(0, 0));
            mesh.TextureCoordinates = textureCoordinates;
            // Once frozen the mesh is read-only; changing the layer means building a new
            // GeometryLayer.
            mesh.Freeze();
        }
    }
}
