using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RalvoRia
{
    public class SelectedItemManager
    {
        public class SelectedItem
        {
            public Polygon poly;
            public Brush polyFill;

            /// <summary>
            /// The original fill is read before painting yellow so Restore can put it back. If a
            /// block is added twice between clears, its second record holds yellow, so Restore
            /// walks the records backwards and the first record's fill is put back last.
            /// </summary>
            public SelectedItem(Polygon poly)
            {
                this.poly = poly;
                this.polyFill = poly.Fill;
                poly.Fill = new SolidColorBrush(Colors.Yellow);
            }
        }

        List<SelectedItem> items = new List<SelectedItem>(5000);
        Dictionary<int, List<Polygon>> memBlockPolys = new Dictionary<int,List<Polygon>>();

        /// <summary>
        /// Drops the records without restoring fills, so call Restore first or the polygons stay
        /// yellow.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        public void Add(Mem.MemBlock mb)
        {
            List<Polygon> polys = MemBlockPolyList(mb);
            if (polys != null)
            {
                foreach(Polygon poly in polys)
                {
                    items.Add(new SelectedItem(poly));
                }
            }
        }

        public void Restore()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].poly.Fill = items[i].polyFill;
            }
        }

        public void ClearMemBlockPolys()
        {
            memBlockPolys.Clear();
        }

        public void AddMemBlockPoly(Mem.MemBlock mb, Polygon poly)
        {
            List<Polygon> polys;
            if (!memBlockPolys.TryGetValue(mb.Id, out polys))
            {
                polys = new List<Polygon>(3);
                memBlockPolys.Add(mb.Id, polys);
            }
            polys.Add(poly);
        }

        public List<Polygon> MemBlockPolyList(RalvoRia.Mem.MemBlock mb)
        {
            List<Polygon> polys;
            memBlockPolys.TryGetValue(mb.Id, out polys);
            return polys;
        }
    }
}
