// Stand-in for the native document area: a WinForms panel hosted in WPF that holds one real frame
// window (a non-top-level form) per open structure view, in place of the engine's MFC frames.
using System;
using System.Collections.Generic;
using System.Windows;
using Decorator = System.Windows.Controls.Decorator;
using Control = System.Windows.Forms.Control;
using Form = System.Windows.Forms.Form;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace SynthEditCli
{
    public class NativeDocumentPane : WindowsFormsHost
    {
        /// <summary>
        /// How many frames stay open when closeExcessWindows is called.
        /// </summary>
        const int maxFrames = 8;

        readonly System.Windows.Forms.Panel host = new System.Windows.Forms.Panel { BackColor = System.Drawing.SystemColors.AppWorkspace };
        readonly List<Form> frames = new List<Form>(); // oldest first

        public NativeDocumentPane()
        {
            Child = host;
        }

        /// <summary>
        /// Places a frame that the engine made; bounds are top, left, bottom, right.
        /// </summary>
        public void AddView(IntPtr frame, int t, int l, int b, int r)
        {
            var form = (Form)Control.FromHandle(frame);
            form.SetBounds(l, t, r - l, b - t);
            host.Controls.Add(form);
            frames.Add(form);
            form.Disposed += (s, e) => frames.Remove(form);
            form.Show();
            form.BringToFront();
        }

        /// <summary>
        /// Sizes the canvas's window to its content and the frame's view to the canvas, so the frame
        /// scrolls over it.
        /// </summary>
        public void OnCanvasAdded(IntPtr frame, HwndSource source)
        {
            var form = (Form)Control.FromHandle(frame);
            source.SizeToContent = SizeToContent.WidthAndHeight;
            var canvas = (FrameworkElement)((Decorator)source.RootVisual).Child;
            var scale = source.CompositionTarget.TransformToDevice;
            form.Controls[0].Size = new System.Drawing.Size((int)Math.Ceiling(canvas.Width * scale.M11), (int)Math.Ceiling(canvas.Height * scale.M22));
        }

        /// <summary>
        /// The active frame: the one in front, zero when none is open.
        /// </summary>
        public IntPtr GetFrame()
        {
            return host.Controls.Count > 0 ? host.Controls[0].Handle : IntPtr.Zero;
        }

        /// <summary>
        /// The view under the cursor, with pt set to the cursor in its coordinates: only inside the
        /// pane's visible area, in the front-most frame there, and inside that frame's view.
        /// </summary>
        public IntPtr GetViewUnderMouse(ref System.Windows.Point pt)
        {
            var mouse = Control.MousePosition;
            if (!host.RectangleToScreen(host.ClientRectangle).Contains(mouse))
                return IntPtr.Zero;
            foreach (Control frame in host.Controls) // front first
            {
                if (!frame.Bounds.Contains(host.PointToClient(mouse)))
                    continue;
                var view = frame.Controls[0];
                var p = view.PointToClient(mouse);
                if (!frame.RectangleToScreen(frame.ClientRectangle).Contains(mouse) || !view.ClientRectangle.Contains(p))
                    return IntPtr.Zero;
                pt = new System.Windows.Point(p.X, p.Y);
                return view.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Brings the frame showing that container to the front.
        /// </summary>
        public bool ViewToFront(int objectHandle, int view_flag)
        {
            var form = frames.Find(f => (f.Tag as CugViewModel)?.Handle() == objectHandle);
            if (form == null)
                return false;
            form.BringToFront();
            return true;
        }

        public void closeWindows()
        {
            foreach (var f in frames.ToArray())
                f.Dispose();
        }

        /// <summary>
        /// Closes the oldest frames past the limit; returns how many it closed.
        /// </summary>
        public int closeExcessWindows()
        {
            int closed = 0;
            for (; frames.Count > maxFrames; ++closed)
                frames[0].Dispose();
            return closed;
        }
    }
}
