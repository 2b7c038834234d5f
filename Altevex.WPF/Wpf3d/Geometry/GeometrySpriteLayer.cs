/*
 * Builds a flat, frozen quad mesh in the z = 0 plane for one image layer. The quad is placed
 * relative to the centre of a larger original image and scaled by baseScale. It is two triangles
 * over six separate vertices, all with normals facing +z and texture coordinates spanning the full
 * 0 to 1 range. Y is negated, so image rows that grow downward map to 3D Y that grows upward.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d.Geometry
{
    public class GeometrySpriteLayer
    {
        public MeshGeometry3D mesh { get; private set; }

        public GeometrySpriteLayer(int originalWidth, int originalHeight, int sourceWidth, int sourceHeight, int offsetX, int offsetY, float baseScale)
        {
            mesh = new MeshGeometry3D();
         
            Vector3DCollection normals = new Vector3DCollection();
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            normals.Add(new Vector3D(0.0, 0.0, 1.0));
            mesh.Normals = normals;

            Point3DCollection positions = new Point3DCollection();
            // -originalWidth / 2 is integer division done before the float scale, truncating
            // toward zero, so 101 gives -50. Example: original 100x50, offset (10,5), source
            // 20x10, scale 0.5: the first vertex is ((-50+10)*0.5, -(-25+5)*0.5) = (-20, 10), and
            // the opposite corner is ((-50+30)*0.5, -(-25+15)*0.5) = (-10, 5).
            positions.Add(new Point3D((-originalWidth / 2 + offsetX) * baseScale, -(-originalHeight / 2 + offsetY) * baseScale, 0));
            positions.Add(new Point3D((-originalWidth / 2 + offsetX + sourceWidth) * baseScale, -(-originalHeight / 2 + offsetY) * baseScale, 0));
            positions.Add(new Point3D((-originalWidth / 2 + offsetX + sourceWidth) * baseScale, -(-originalHeight / 2 + offsetY + sourceHeight) * baseScale, 0));
            positions.Add(new Point3D((-originalWidth / 2 + offsetX + sourceWidth) * baseScale, -(-originalHeight / 2 + offsetY + sourceHeight) * baseScale, 0));
            positions.Add(new Point3D((-originalWidth / 2 + offsetX) * baseScale, -(-originalHeight / 2 + offsetY + sourceHeight) * baseScale, 0));
            positions.Add(new Point3D((-originalWidth / 2 + offsetX) * baseScale, -(-originalHeight / 2 + offsetY) * baseScale, 0));
            mesh.Positions = positions;

            PointCollection texCoords = new PointCollection();
            texCoords.Add(new Point(0, 0));
            texCoords.Add(new Point(1, 0));
            texCoords.Add(new Point(1, 1));
            texCoords.Add(new Point(1, 1));
            texCoords.Add(new Point(0, 1));
            texCoords.Add(new Point(0, 0));
            mesh.TextureCoordinates = texCoords;

            // Index orders 0,2,1 and 3,5,4 make each triangle counter-clockwise when seen from +z,
            // the winding WPF treats as the front face, which matches the normals.
            Int32Collection indices = new Int32Collection();
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);
            indices.Add(3);
            indices.Add(5);
            indices.Add(4);
            mesh.TriangleIndices = indices;

            // Freezing makes the mesh read-only after construction and lets it be used from
            // threads other than the one that created it.
            mesh.Freeze();
        }
    }
}
