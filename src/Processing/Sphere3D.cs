/*
 * Builds a unit-sphere mesh as a latitude-longitude grid. The first loop lays out
 * (Stacks+1)×(Slices+1) vertices, and the second joins each pair of neighbouring rows into quads
 * split into two triangles.
 */
using System;
using System.Windows.Media.Media3D;

namespace ComplexAlloysVisualisation
{
    class Sphere3D
    {
        const int Stacks = 8;
        const int Slices = 16;

        // A sphere of radius 1 centred at the origin, its triangles wound so that front faces point outward.
        internal static MeshGeometry3D GetSphere()
        {
            var mesh = new MeshGeometry3D();
            for (int i = 0; i <= Stacks; i++)
            {
                // Theta runs from 0 to 180 degrees and y is cos(theta), so row 0 sits at y = 1 and
                // row Stacks at y = -1.
                var theta = MathHelper.DegToRad(180.0 * i / Stacks);
                // The inclusive bound repeats column 0 at phi = 360, giving 17 vertices per row.
                for (int j = 0; j <= Slices; j++)
                {
                    var phi = MathHelper.DegToRad(360.0 * j / Slices);
                    var normal = new Vector3D(Math.Sin(theta) * Math.Cos(phi), Math.Cos(theta), Math.Sin(theta) * Math.Sin(phi));
                    // The normal has unit length, so it doubles as the vertex position.
                    mesh.Positions.Add((Point3D)normal);
                    mesh.Normals.Add(normal);
                }
            }
            for (int i = 0; i < Stacks; i++)
            {
                for (int j = 0; j < Slices; j++)
                {
                    // For example, i = 1 and j = 2 give top = 1·17+2 = 19 and bottom = 36, the
                    // vertex below it in the next row.
                    var top = i * (Slices + 1) + j;
                    var bottom = top + Slices + 1;
                    // the first and last rows meet at a pole: no triangle with two corners there
                    if (i > 0)
                    {
                        mesh.TriangleIndices.Add(top);
                        mesh.TriangleIndices.Add(top + 1);
                        mesh.TriangleIndices.Add(bottom);
                    }
                    if (i < Stacks - 1)
                    {
                        mesh.TriangleIndices.Add(bottom);
                        mesh.TriangleIndices.Add(top + 1);
                        mesh.TriangleIndices.Add(bottom + 1);
                    }
                }
            }
            return mesh;
        }
    }
}
