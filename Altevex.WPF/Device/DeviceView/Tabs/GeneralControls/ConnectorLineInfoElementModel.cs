using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// The info element of one key: the title of its assignment and the line from the element to
    /// the key on the device image. Points holds the line's pixel coordinates on the device image
    /// as x, y pairs; LinePointCollection holds the same line on screen.
    /// </summary>
    public class ConnectorLineInfoElementModel : BindableBase
    {
        private string _title;
        private PointCollection _linePointCollection;
        private ConnectorLineInfoElementState _state;

        public int Id { get; set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public List<int> Points { get; set; }

        public PointCollection LinePointCollection
        {
            get => _linePointCollection;
            set => SetProperty(ref _linePointCollection, value);
        }

        public ConnectorLineInfoElementState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Pairs a flat coordinate list into points: [10, 20, 30, 40] gives (10,20) and (30,40). A
        /// trailing odd coordinate is dropped; null gives an empty collection.
        /// </summary>
        public static PointCollection PointCollectionFromList(List<int> coordinates)
        {
            var points = new PointCollection();
            if (coordinates == null)
            {
                return points;
            }

            for (int i = 0; i + 1 < coordinates.Count; i += 2)
            {
                points.Add(new Point(coordinates[i], coordinates[i + 1]));
            }

            return points;
        }
    }
}
