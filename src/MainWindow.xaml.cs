/*
 * Drives the main window: it reads a .chmc text file of atom records into the atoms list, collects
 * the position numbers of checked boxes into masks, and rebuilds the 3D model from the atoms whose
 * position is masked. Loading a file runs ReadPosition, parseMasks and draw in that order, and a
 * check box click repeats the last two. The size, opacity and camera controls change the existing
 * model or camera in place instead of rebuilding the model. The current picture can be saved as a
 * PNG, either once or for every .chmc file in a chosen folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using System.Windows.Threading;

namespace ComplexAlloysVisualisation
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Atoms parsed from the most recent file; the initial capacity only presizes the list.
        /// </summary>
        List<Atom> atoms = new List<Atom>(2000);
        AtomBuldier atomBuldier = new AtomBuldier();
        /// <summary>
        /// Position numbers whose atoms are drawn; parseMasks rebuilds it from the check boxes.
        /// </summary>
        List<int> masks = new List<int>();
        /// <summary>
        /// Base name of the last loaded file, used for the label and the PNG name; it keeps its
        /// initial text until a file is loaded.
        /// </summary>
        String fileName = "empty";
        /// <summary>
        /// Last valid sphere scale typed by the user; draw reapplies it because freshly built
        /// models start at scale 1.
        /// </summary>
        double radius = 1.0;
        MouseHelper mouseHelper;
        public MainWindow()
        {
            InitializeComponent();
            // MouseHelper keeps the camera and visual and subscribes itself to this window's mouse
            // events, so drag rotation needs no further wiring here.
            mouseHelper = new MouseHelper(camera, visualModel, this);
            this.PreviewMouseWheel += MainWindow_PreviewMouseWheel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var story = (Storyboard)Resources["mainInAnimation"];
            story.Begin();
        }

        /// <summary>
        /// Marks the wheel event handled so it goes no further, then moves zoomControl.Zoom by 0.05
        /// per event: up when Delta is positive and zoom is below 80, otherwise down while zoom is
        /// above 0.05.
        /// </summary>
        private void MainWindow_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            if(e.Delta > 0 && zoomControl.Zoom < 80)
            {
                zoomControl.Zoom += 0.05;
                return;
            }
            if(zoomControl.Zoom > 0.05)
                zoomControl.Zoom -= 0.05;
            
        }

        private void openFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog ();
            openFileDialog.DefaultExt = ".txt"; 
            openFileDialog.Filter = "Text documents (.chmc)|*.chmc";

            // ShowDialog returns a nullable bool; Value is true only when the user confirmed a
            // file.
            if (openFileDialog.ShowDialog().Value)
            {
                fileName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                fileNameLabel.Content = fileName;
                ReadPosition(openFileDialog.FileName);
                parseMasks();
                draw();
            }
        }

        /// <summary>
        /// Treats the first four lines as a header and parses each later line as ten columns: x, y,
        /// z, unit cell length, position number, atom type, then four probabilities. Numbers use
        /// the invariant culture, so '.' is the decimal separator.
        /// </summary>
        private void ReadPosition(string filePath)
        {
            try
            {
                // The list is cleared before reading, so a file that fails partway leaves only the
                // atoms from the lines parsed before the failure.
                atoms.Clear();
                string[] lines = System.IO.File.ReadAllLines(filePath);

                for (int i = 4; i < lines.Length; i++)
                {
                    // RemoveEmptyEntries lets columns be separated by runs of spaces; a line with
                    // fewer than ten columns, a blank one included, throws
                    // IndexOutOfRangeException.
                    var parameters = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var x = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
                    var y = Double.Parse(parameters[1], CultureInfo.InvariantCulture);
                    var z = Double.Parse(parameters[2], CultureInfo.InvariantCulture);
                    var length = Int32.Parse(parameters[3], CultureInfo.InvariantCulture);
                    var position = Int32.Parse(parameters[4], CultureInfo.InvariantCulture);
                    var atomType = parameters[5];
                    var prob = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
                    var vacancyProb = Double.Parse(parameters[7], CultureInfo.InvariantCulture);
                    var magProb = Double.Parse(parameters[8], CultureInfo.InvariantCulture);
                    var aluProb = Double.Parse(parameters[9], CultureInfo.InvariantCulture);
                    atoms.Add(new Atom
                    {
                        X = x,
                        Y = y,
                        Z = z,
                        UnitCellLength = length,
                        PositionNumber = position,
                        AtomType = atomType.Trim(),
                        Prob = prob,
                        VacancyProbability = vacancyProb,
                        MagnesiumProbability = magProb,
                        AluminiumProbability = aluProb
                    });
                }
            }
            catch(Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                // Only short lines and unparsable numbers are caught and reported with the
                // exception text; other errors, such as a missing file, propagate to the caller.
                MessageBox.Show("File "+filePath+" is corrupted."+Environment.NewLine+Environment.NewLine+e);
            }
            
        }

        /// <summary>
        /// Restores the default view: camera at (0, 0, -30), rotations cleared, spheres at scale 1
        /// and zoom at 1. The radius field itself is unchanged, so the next draw applies it again.
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            camera.Position = new Point3D(0, 0, -30);
            mouseHelper.Reset();
            ScaleAtoms(1);
            zoomControl.Zoom = 1;
        }

        /// <summary>
        /// Each checked box's Content must be the text of an integer position number, or
        /// Int32.Parse throws; unchecked and indeterminate boxes are skipped.
        /// </summary>
        void parseMasks()
        {
            masks.Clear();
            foreach (var child in checkBoxPanel.Children)
            {
                var box = child as CheckBox;
                if (box != null && box.IsChecked != null)
                    if (box.IsChecked.Value)
                        masks.Add(Int32.Parse(box.Content.ToString()));
            }
        }

        /// <summary>
        /// Builds the model from the atoms whose PositionNumber is in masks, using the slider's
        /// current opacity, then rescales the spheres to radius; with no box checked the group is
        /// empty.
        /// </summary>
        void draw()
        {
            var used_atoms = atoms.Where(atom => masks.Contains(atom.PositionNumber));
            visualModel.Content = atomBuldier.CreateModel(used_atoms, alphaSlider.Value);
            ScaleAtoms(radius);
        }

        /// <summary>
        /// Does nothing until a model exists, and the viewport camera must be an OrthographicCamera
        /// for the cast. Position and look direction are updated separately, each only when both of
        /// its boxes parse. z is fixed at -40 for position and 40 for look direction, so x = 5, y =
        /// 2 places the camera at (5, 2, -40).
        /// </summary>
        private void SetCamera()
        {
            if (visualModel.Content != null)
            {
                var cam = (OrthographicCamera)viewPort.Camera;
                double x;
                bool successX = xCameraPosition.TryParseDouble(out x);
                double y;
                bool successY = yCameraPosition.TryParseDouble(out y);
                if (successX && successY)
                {
                    Point3D pos = new Point3D(x, y, -40);
                    cam.Position = pos;
                }
                double xLook;
                bool successXLook = xLookDirection.TryParseDouble(out xLook);
                double yLook;
                bool successYLook = yLookDirection.TryParseDouble(out yLook);
                if (successXLook && successYLook)
                {
                    Vector3D vect = new Vector3D(xLook, yLook, 40);
                    cam.LookDirection = vect;
                }
            }
        }

        private void cameraButton_Click(object sender, RoutedEventArgs e)
        {
            SetCamera();
        }

        /// <summary>
        /// Relies on the layout AtomBuldier gives each child: a Transform3DGroup whose second child
        /// is a ScaleTransform3D centred on the atom. Changing its factors therefore resizes every
        /// sphere in place without moving it.
        /// </summary>
        private void ScaleAtoms(double radius)
        {
            if (visualModel.Content != null)
            {
                Model3DGroup modelGroup = (Model3DGroup)visualModel.Content;
                foreach (Model3D child in modelGroup.Children)
                {
                    var child_transform_group = (Transform3DGroup)child.Transform;
                    var transformation = (ScaleTransform3D)child_transform_group.Children[1];
                    transformation.ScaleX = radius;
                    transformation.ScaleY = radius;
                    transformation.ScaleZ = radius;
                }
            }
        }

        /// <summary>
        /// Changes the opacity of the existing brushes instead of rebuilding the model, for both
        /// material kinds AtomBuldier uses; each child must be a GeometryModel3D.
        /// </summary>
        private void alphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (visualModel.Content != null)
            {
                Model3DGroup modelGroup = (Model3DGroup)visualModel.Content;
                foreach (Model3D child in modelGroup.Children)
                {
                    var geometryModel = (GeometryModel3D)child;
                    if (geometryModel.Material is DiffuseMaterial)
                    {
                        var material = (DiffuseMaterial)geometryModel.Material;
                        material.Brush.Opacity = e.NewValue;
                    }  
                    if (geometryModel.Material is EmissiveMaterial)
                    {
                        var material = (EmissiveMaterial)geometryModel.Material;
                        material.Brush.Opacity = e.NewValue;
                    }  
                }
            }
        }

        private void saveImageButton_Click(object sender, RoutedEventArgs e)
        {  
            SaveRTBAsPNG(fileName + ".png", "img");
        }

        /// <summary>
        /// Renders the viewport and then the file name label onto one 900 by 900 pixel bitmap at
        /// 120 DPI, so the label is drawn over the scene. The PNG goes to the named folder under
        /// the current working directory, which is created if needed.
        /// </summary>
        private void SaveRTBAsPNG(string filename, string dir)
        {
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(900, 900, 120, 120, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(viewPort);
            renderTargetBitmap.Render(fileNameLabel);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            string path = Directory.GetCurrentDirectory();
            string dirPath = Path.Combine(path,dir);
            if(!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);

            // File.Create replaces an existing image with the same name.
            using (Stream fileStream = File.Create(Path.Combine(dirPath, filename)))
            {
                pngImage.Save(fileStream);
            }
        }

        private void maskButton_Checked(object sender, RoutedEventArgs e)
        {
            checkBoxPanel.Visibility = System.Windows.Visibility.Visible;
            var story = (Storyboard)Resources["maskIn"];
            story.Begin();
        }

        /// <summary>
        /// The panel is hidden only in the maskOut animation's Completed handler, so it stays
        /// visible while it animates out; maskButton_Checked makes it visible before maskIn starts.
        /// </summary>
        private void maskButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var story = (Storyboard)Resources["maskOut"];
            story.Completed += (object sen, EventArgs evn) =>
            {
                checkBoxPanel.Visibility = System.Windows.Visibility.Hidden;
            };
            story.Begin();
        }

        /// <summary>
        /// Disables the whole window while the files are processed synchronously on the UI thread.
        /// The window is re-enabled and the label hidden afterwards, whether or not the dialog was
        /// confirmed.
        /// </summary>
        private void processFilesButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog openDialog = new System.Windows.Forms.FolderBrowserDialog();
            openDialog.ShowNewFolderButton = false;
            var result = openDialog.ShowDialog();
            if(result == System.Windows.Forms.DialogResult.OK)
            {
                processingLabel.Visibility = System.Windows.Visibility.Visible;
                this.IsEnabled = false;
                processFiles(openDialog.SelectedPath);  
            }
            this.IsEnabled = true;
            processingLabel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Runs the same load, mask and draw steps as a single open for each file whose extension
        /// is exactly .chmc, saving each picture into the screens folder; afterwards fileName holds
        /// the last file's name.
        /// </summary>
        void processFiles(string folderPath)
        {
            var files = Directory.GetFiles(folderPath);
            var filtred = files.Where(file => Path.GetExtension(file) == ".chmc");
            foreach (var file in filtred)
            {
                fileName = Path.GetFileNameWithoutExtension(file);
                
                fileNameLabel.Content = fileName;
                // Invoking an empty action at ContextIdle priority waits until the dispatcher has
                // handled pending work of higher priority, so the label change is processed before
                // the file is read.
                this.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.ContextIdle, null);
                ReadPosition(file);
                parseMasks();
                draw();
                SaveRTBAsPNG(fileName + ".png","screens");
            }
            
        }

        /// <summary>
        /// Stores the value only when it parses, so an invalid entry keeps the last good radius;
        /// the current model is rescaled immediately.
        /// </summary>
        private void scaleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            double value;
            var success = box.TryParseDouble(out value);
            if(success)
            {
                radius = value;
                ScaleAtoms(radius);
            }
        }

        /// <summary>
        /// Each camera text box reruns SetCamera on every edit; a half-typed value fails to parse
        /// and leaves that part of the camera unchanged.
        /// </summary>
        private void xCameraPosition_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCamera();
        }

        private void yCameraPosition_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCamera();
        }

        private void xLookDirection_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCamera();
        }

        private void yLookDirection_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCamera();
        }

        private void zLookDirection_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCamera();
        }

        /// <summary>
        /// Handles clicks that bubble up from the panel; only a click whose source is a CheckBox
        /// rebuilds the masks and the model.
        /// </summary>
        private void checkBoxPanel_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = e.Source as CheckBox;
            if (checkBox != null)
            {
                parseMasks();
                draw();
            }
        }

        /// <summary>
        /// WPF reports Alt as Key.System and puts the real key in SystemKey; while left Alt is
        /// held, MouseHelper ignores drags.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.System && e.SystemKey == System.Windows.Input.Key.LeftAlt)
            {
                mouseHelper.IsAltDown = true;
            }
        }

        /// <summary>
        /// Releasing left Alt allows drag rotation again.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.System && e.SystemKey == System.Windows.Input.Key.LeftAlt)
            {
            	mouseHelper.IsAltDown = false;
            }
        }
    }
}
