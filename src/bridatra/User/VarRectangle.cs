/*
 * Shows a red polygon on a canvas with a draggable 8-pixel Thumb centred on each point. As the
 * thumbs move, it edits the caller's point list in place, so the caller reads the adjusted corners
 * from that same list. Init has to run first, since Redraw uses the polygon that Init creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace bridatra.User
{
    /// <summary>
    /// 图片编辑器中可拖动角点的矩形
    /// </summary>
    class VarRectangle
    {
        private Canvas canvas;
        private List<Point> points;
        private Polygon polygon;

        public VarRectangle(Canvas canvas, List<Point> points)
        {
            this.canvas = canvas;
            this.points = points;
        }

        //画出矩形，四个角各放一个可拖动的点
        public void Init()
        {
            polygon = new Polygon { Stroke = Brushes.Red, StrokeThickness = 1 };
            canvas.Children.Add(polygon);
            for (int i = 0; i < points.Count; i++)
            {
                // The loop index is copied so that each handler moves its own corner, not the last
                // value of i.
                int index = i;
                Thumb thumb = new Thumb { Width = 8, Height = 8, Cursor = System.Windows.Input.Cursors.SizeAll };
                // Subtracting 4, half the thumb size, centres the thumb on its point.
                Canvas.SetLeft(thumb, points[i].X - 4);
                Canvas.SetTop(thumb, points[i].Y - 4);
                thumb.DragDelta += (s, e) =>
                {
                    points[index] = new Point(points[index].X + e.HorizontalChange, points[index].Y + e.VerticalChange);
                    Canvas.SetLeft(thumb, points[index].X - 4);
                    Canvas.SetTop(thumb, points[index].Y - 4);
                    Redraw();
                };
                canvas.Children.Add(thumb);
            }
            Redraw();
        }

        //按绕中心的角度排列各点，连成不交叉的四边形
        private void Redraw()
        {
            double cx = points.Average(p => p.X);
            double cy = points.Average(p => p.Y);
            // Ordering the points by angle around the centroid keeps a convex outline from
            // crossing itself, even when corners are dragged past each other.
            polygon.Points = new PointCollection(points.OrderBy(p => Math.Atan2(p.Y - cy, p.X - cx)));
        }

        //清除所画内容，保留画布的前两个子元素
        public void ClearCanvas()
        {
            if (canvas.Children.Count > 2)
            {
                canvas.Children.RemoveRange(2, canvas.Children.Count - 2);
            }
        }
    }
}
