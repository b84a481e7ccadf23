/*
 * Hosts a WPF DragCanvas for a ContainerViewModel inside a child WinForms window, with horizontal
 * and vertical scroll bars along the bottom and right edges. The constructor only stores the view
 * model and sets the window's geometry. The ElementHost, the canvas and the bars are built later
 * in the Load handler, so Parent must be set by then, because the canvas is given Parent.Handle.
 * Both bars send their Scroll events to the canvas through HandleScrollBarScroll.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Elsavex.Controls;
using ScrollEventType = System.Windows.Forms.ScrollEventType;
using ScrollEventArgs = System.Windows.Forms.ScrollEventArgs;
using System.Windows.Forms.Integration;

namespace CalviVia
{
    public class FrameWindow2  : Form
    {
        ContainerViewModel docObject_;

        ScrollBar shScrollBar;
        ScrollBar svScrollBar;

        public FrameWindow2(ContainerViewModel doc_object)
        {
            InitializeComponent();

            docObject_ = doc_object;

            // TopLevel false lets this form be added to another control's Controls collection
            // instead of standing as its own top-level window.
            TopLevel = false;
            ControlBox = true;
            Text = "Structure";
            FormBorderStyle = FormBorderStyle.Sizable;
            Top = 20;
            Left = 20;
            Width = 500;
            Height = 500;

            Load += FrameWindow2_Load;
        }

        /// <summary>
        /// Controls[2] is the ElementHost only because Load adds the horizontal bar, then the
        /// vertical bar, then the host; any other order breaks this lookup.
        /// </summary>
        void HandleScrollBarScroll(object sender, ScrollEventArgs e)
        {
            ((Controls[2] as ElementHost).Child as DragCanvas).OnFrameScrolled(e);
        }

        void FrameWindow2_Load(object sender, EventArgs e)
        {
            var elementHost = new ElementHost();

            elementHost.Dock = DockStyle.Fill;

            var dragCanvas = new DragCanvas(docObject_, Parent.Handle, null);

            elementHost.Child = dragCanvas;

            shScrollBar = new UpdatingHScrollBar();
            // Both bars run from the default Minimum of 0 up to 7000, and that range is what the
            // canvas receives in each ScrollEventArgs.
            shScrollBar.Maximum = 7000;
            shScrollBar.Top = ClientRectangle.Bottom - shScrollBar.Height;
            shScrollBar.Left = 0;
            shScrollBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            svScrollBar = new UpdatingVScrollBar();
            svScrollBar.Maximum = 7000;
            svScrollBar.Top = 0;
            svScrollBar.Left = ClientRectangle.Right - svScrollBar.Width;
            svScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
  
            // These sizes use the form's outer Width and Height. The horizontal bar stops short by
            // the vertical bar's width so the two bars do not overlap in the corner.
            shScrollBar.Width = Width - svScrollBar.Width;
            svScrollBar.Height = Height - shScrollBar.Height;

            Controls.Add(shScrollBar);
            Controls.Add(svScrollBar);

            shScrollBar.Scroll += HandleScrollBarScroll;
            svScrollBar.Scroll += HandleScrollBarScroll;

            elementHost.Left = ClientRectangle.Left;
            elementHost.Top = ClientRectangle.Top;
            elementHost.Width = ClientRectangle.Width - svScrollBar.Width;
            elementHost.Height = ClientRectangle.Height - shScrollBar.Height;
            // Setting Anchor resets Dock to None, so the bounds set just above decide the host's
            // size, not the earlier Fill.
            elementHost.Anchor =  AnchorStyles.Top | AnchorStyles.Bottom| AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(elementHost);

        }

        IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "FrameWindow2";
        }
    }
}
