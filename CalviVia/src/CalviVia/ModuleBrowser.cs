/*
 * Builds the module browser tree from a flat exported list and lets the user drag a module from it
 * into the editor. ModuleGroup.Populate turns the list into nested ModuleGroup and ModuleItem
 * objects, BrowserTreeView.Init shows them with a hierarchical template, and
 * ModuleBrowser.RefreshModuleBrowser rebuilds the same tree later. Dragging works by mouse capture
 * on the item's TextBlock. A press picks a module up, a release or a second click elsewhere drops
 * it through MainWindow, and Escape, Delete or the right button cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Elsavex.Application;
using Elsavex.Controls;
using SynthEditCli;
using SynthEdit;

namespace CalviVia
{
    public class BrowserItem
    {
        public BrowserItem(string n)
        {
            name = n;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// The base item has no children; returning an empty list lets the hierarchical template
        /// show every module as a leaf. A new list is made on each read.
        /// </summary>
        public virtual List<BrowserItem> Children
        {
            get { return new List<BrowserItem>(); }
        }

        string name;
    }

    public class ModuleItem : BrowserItem
    {
        public ModuleItem(string name, string id) : base(name)
        {
            uniqueId = id;
        }
        public string UniqueId
        {
            get
            {
                return uniqueId;
            }
        }
        string uniqueId;
    }

    public class ModuleGroup : BrowserItem
    {
        public ModuleGroup(string name) : base(name)
        {
            modules = new List<BrowserItem>();
        }

        /// <summary>
        /// Reads a flat list in which "+:Name" opens a subgroup, "-" closes the current one, and
        /// any other entry is a module written as name, carriage return, id, split at the last
        /// carriage return. For example, "+:Delay", "Echo\rE1", "-" gives a Delay group holding
        /// module Echo with id E1. The top of the stack is always the group receiving entries. Each
        /// "-" must match an earlier "+:", and each module entry must contain a carriage return;
        /// otherwise the stack or Substring calls throw.
        /// </summary>
        public void Populate(List<String> moduleNames)
        {
            Stack<ModuleGroup> stack = new Stack<ModuleGroup>();
            stack.Push(this);

            foreach (string s in moduleNames)
            {                
                if (s.StartsWith("+:"))
                {
                    ModuleGroup mg = new ModuleGroup(s.Substring(2));
                    stack.Peek().modules.Add(mg);
                    stack.Push(mg);
                }
                else if (s == "-")
                {
                    stack.Pop();
                }
                else
                {
                    // Split into two strings. 
                    int slash  = s.LastIndexOf('\r');
                    stack.Peek().modules.Add(new ModuleItem(s.Substring(0, slash), s.Substring(slash + 1)));
                }
            }
        }

        public override List<BrowserItem> Children
        {
            get
            {
                return modules;
            }
        }
        List<BrowserItem> modules;

    }

    public class BrowserTreeView : TreeView
    {
        Cursor dragNewModuleCursor;
        ApplicationViewModel mfcapp;
        MainWindow mainwindow;

        public BrowserTreeView()
        {
            // FindResource throws if the style key cannot be reached from this control when it is
            // constructed.
            Style = (Style)FindResource("TreeViewStyle1");
        }

        /// <summary>
        /// Must run once the main window is connected to a presentation source, since the drag
        /// cursor is built from that window's DPI scale.
        /// </summary>
        public void Init(ApplicationViewModel MfcApp, MainWindow mw)
        {
            dragNewModuleCursor = CreateNewModuleCursor(mw);
            // setup dat binding
            mfcapp = MfcApp;
            mainwindow = mw;

            // The template is keyed on ModuleGroup but is used for every item; ModuleItems bind
            // Children to an empty list and so show as leaves.
            var dt = new HierarchicalDataTemplate(typeof(ModuleGroup));
            dt.ItemsSource = new Binding("Children");

            var vt = new FrameworkElementFactory(typeof(TextBlock));
            vt.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            dt.VisualTree = vt;


            var root = new ModuleGroup("");
            root.Populate(MfcApp.ExportModules(true));
            ItemsSource = root.Children;
            ItemTemplate = dt;
        }

        /// <summary>
        /// Escape or Delete cancel a pending drag: capture and cursor are reset and nothing is
        /// dropped.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape || e.Key == Key.Delete)
            {
                // abort dragging.
                TextBlock tb = Mouse.Captured as TextBlock;
                if (tb != null && tb.DataContext is ModuleItem)
                {
                    tb.ReleaseMouseCapture();
                    tb.Cursor = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles presses of the click-to-pick, click-to-drop drag. While an item is held, a
        /// double click on that same item drops it through DropModuleInCurrent. A single press on
        /// any module keeps the hold on, or moves it to, that item. A press anywhere else drops the
        /// held module with DropModule.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (e.OriginalSource is TextBlock)
            {
                TextBlock tb = e.OriginalSource as TextBlock;
                ModuleItem di = tb.DataContext as ModuleItem;
                if (di != null)
                {
                    if (tb.IsMouseCaptured)
                    {
                        // already dragging, this click ends the drag.
                        tb.ReleaseMouseCapture();
                        tb.Cursor = null;

                        FrameworkElement over = Mouse.DirectlyOver as FrameworkElement;
                        if (over != null)
                        {
                            ModuleItem overItem = over.DataContext as ModuleItem;
                            if (overItem != null)
                            {
                                if (e.ClickCount == 2 && di == overItem)
                                {
                                    mainwindow.DropModuleInCurrent(di.UniqueId);
                                    e.Handled = true;
                                    return;
                                }

                                over.CaptureMouse();
                                over.Cursor = dragNewModuleCursor;
                                return;
                            }
                        }

                        mainwindow.DropModule(di.UniqueId);
                        return;
                    }

                    // start dragging a new module.
                    tb.CaptureMouse();
                    tb.Cursor = dragNewModuleCursor;
                }
            }
        }

        /// <summary>
        /// A release over the item the drag started on keeps the hold, so a simple click picks the
        /// module up; a release elsewhere ends a press-and-drag by dropping the module.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (e.OriginalSource is TextBlock)
            {
                TextBlock tb = e.OriginalSource as TextBlock;
                ModuleItem di = tb.DataContext as ModuleItem;
                if (di != null && tb.IsMouseCaptured)
                {
                    tb.ReleaseMouseCapture();

                    // released over the same item, keep dragging.
                    if ((Mouse.DirectlyOver as FrameworkElement) == e.OriginalSource)
                    {
                        tb.CaptureMouse();
                        return;
                    }

                    tb.Cursor = null;
                    mainwindow.DropModule(di.UniqueId);
                }
            }
        }


        //OnRightButton: Abort module drag.
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is TextBlock)
            {
                TextBlock tb = e.OriginalSource as TextBlock;
                if (tb.DataContext is ModuleItem && tb.IsMouseCaptured)
                {
                    // abort dragging.
                    e.Handled = true;
                    tb.ReleaseMouseCapture();
                    tb.Cursor = null;
                }
            }

            // The base handler runs after the abort, so it sees Handled already set.
            base.OnMouseRightButtonDown(e);
        }

        /// <summary>
        /// Builds a 40-unit module shape with a drop shadow and an arrow image, scaled to device
        /// pixels by the window's DPI transform; at 150% scaling it is 60 by 60. The canvas is 10%
        /// larger, leaving room for the shadow offset by 3. The arrow is placed at (5,5), the same
        /// point passed as the cursor hotspot.
        /// </summary>
        static Cursor CreateNewModuleCursor(FrameworkElement mainwindow)
        {
            PresentationSource source = PresentationSource.FromVisual(mainwindow);
            double scaleX = source.CompositionTarget.TransformToDevice.M11;
            double scaleY = source.CompositionTarget.TransformToDevice.M22;

            double width = 40 * scaleX;
            double height = 40 * scaleY;

            var module = new Rectangle();
            module.Width = width;
            module.Height = height;
            module.RadiusX = module.RadiusY = 4;
            module.Stroke = (Brush)mainwindow.FindResource("ModuleOutlineBrush");
            module.Fill = (Brush)mainwindow.FindResource("moduleFillBrush");

            var shadow = new Rectangle();
            shadow.Width = width;
            shadow.Height = height;
            shadow.RadiusX = shadow.RadiusY = 4;
            shadow.Fill = (Brush)mainwindow.FindResource("ModuleShadowBrush");

            var canvas = new Canvas() { Width = width * 1.1, Height = height * 1.1 };
            canvas.Children.Add(shadow);
            canvas.Children.Add(module);
            Canvas.SetLeft(shadow, 3);
            Canvas.SetTop(shadow, 3);

            // standard arrow pointer on top of the module shape.
            Image arrow = CursorHelper.NativeCursorToBitmap(32512);
            canvas.Children.Add(arrow);
            var hotspot = new Point(5, 5);
            Canvas.SetLeft(arrow, hotspot.X);
            Canvas.SetTop(arrow, hotspot.Y);

            return CursorHelper.CreateCursor(canvas, (int)hotspot.X, (int)hotspot.Y);
        }
    }

    public class ModuleBrowser
    {
        /// <summary>
        /// Rebuilds the tree from a fresh export and replaces the given tree view's items; the tree
        /// view's existing item template is kept.
        /// </summary>
        public static void RefreshModuleBrowser(ApplicationViewModel MfcApp, MainWindow mw, TreeView tv)
        {
            var root = new ModuleGroup("");
            root.Populate(MfcApp.ExportModules(true));
            tv.ItemsSource = root.Children;
        }
    }
}
