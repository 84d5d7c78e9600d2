/*
 * Turns atoms into one Model3DGroup with one sphere per atom. All spheres share one mesh, and each
 * one's color encodes its probabilities while its transform places and sizes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ComplexAlloysVisualisation
{
    public class AtomBuldier
    {
        public Model3DGroup CreateModel(IEnumerable<Atom> atoms, double opacity)
        {
            var modelGroup = new Model3DGroup();
            var sphereMesh = Sphere3D.GetSphere();
            foreach (var atom in atoms)
            {
                // Red is the aluminium probability and blue the magnesium probability. Green is 1
                // minus their relative difference: Mg 0.2 and Al 0.6 give 0.4 / 0.8 = 0.5, so
                // green is 0.5, and equal probabilities give full green.
                var materialColor = new Color();
                materialColor.ScR = (float)atom.AluminiumProbability;
                materialColor.ScG = 1 - (float)(Math.Abs(atom.MagnesiumProbability - atom.AluminiumProbability) /
                    Math.Abs(atom.MagnesiumProbability + atom.AluminiumProbability));
                materialColor.ScB = (float)atom.MagnesiumProbability;
                // Alpha is 1 minus the vacancy probability; below 0.3, that is with a vacancy
                // probability above 0.7, the sphere gets an emissive material instead of a diffuse
                // one.
                var alpha = (float)(1.0 - atom.VacancyProbability);
                materialColor.ScA = alpha;

                var brush = new SolidColorBrush(materialColor);
                brush.Opacity = opacity;

                Material material;
                if (alpha < 0.3f)
                    material = new EmissiveMaterial(brush);
                else
                    material = new DiffuseMaterial(brush);

                var model = new GeometryModel3D(sphereMesh, material);
                var x = atom.X * Atom.ToAngstrom;
                var y = atom.Y * Atom.ToAngstrom;
                var z = atom.Z * Atom.ToAngstrom;
                var move = new TranslateTransform3D(x, y, z);
                // The translation comes first and the scale is centred on the translated position,
                // so ScaleAtoms, which finds the scale at index 1, can resize the sphere without
                // moving it.
                var scale = new ScaleTransform3D(1, 1, 1, x, y, z);
                var volume = new Transform3DGroup();
                volume.Children.Add(move);
                volume.Children.Add(scale);

                model.Transform = volume;
                modelGroup.Children.Add(model);
            }
            return modelGroup;
        }
    }
}
