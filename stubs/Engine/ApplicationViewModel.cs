// Stand-in for the native engine's application object: keeps one document in memory (modules,
// lines, presets), opens its views through IMainWindow and does the editing that the program asks
// for. It plays no audio and builds no plugin binaries.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using SynthEditCli;
using SynthEdit.Win;
using Form = System.Windows.Forms.Form;
using Panel = System.Windows.Forms.Panel;

public partial class ApplicationViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// One open structure view: a native frame, the view inside it and the canvas it hosts.
    /// </summary>
    class View
    {
        public ContainerViewModel container;
        public Form frame;
        public Panel view;
        public Canvas canvas;
        public Dictionary<CugViewModel, FrameworkElement> elements = new Dictionary<CugViewModel, FrameworkElement>();
    }

    readonly IMainWindow mainWindow;
    List<ModuleType> catalogue = ModuleType.Load();
    ContainerViewModel root;
    List<LineViewModel> lines = new List<LineViewModel>();
    readonly List<View> views = new List<View>();
    IntPtr activeFrame;
    int nextHandle;
    bool quiet, windowLimit = true, snap;
    readonly Stack<Tuple<string, string>> undo = new Stack<Tuple<string, string>>(), redo = new Stack<Tuple<string, string>>();
    string snapshot;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler DoRefreshModuleBrowserEvent;
    public event EventHandler DoReplaceModuleEvent;
    public event EventHandler DoUpdatePresetBrowserEvent;
    public event MessageBoxEventHandler DoDeferredMessageBox;

    public ApplicationViewModel(IMainWindow mainWindow)
    {
        this.mainWindow = mainWindow;
        NewDocument();
        // Like a new document at start-up: the empty document gets a view once the window has
        // finished loading, unless a file was opened meanwhile.
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
        {
            if (root != null && views.Count == 0 && fileName == "")
            {
                OpenView(root);
                RaisePresets();
            }
        }));
    }

    void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    internal void RaiseReplaceModule(ModuleEventArgs args)
    {
        DoReplaceModuleEvent?.Invoke(this, args);
    }

    public void DisableWindowLimit()
    {
        windowLimit = false;
    }

    public void SetQuiet()
    {
        quiet = true;
    }

    public void SetSnapEnabled(bool enabled)
    {
        snap = enabled;
    }

    #region Catalogue
    public void RescanModules()
    {
        catalogue = ModuleType.Load();
        DoRefreshModuleBrowserEvent?.Invoke(this, EventArgs.Empty);
    }

    public int ModuleCount()
    {
        return catalogue.Count;
    }

    /// <summary>
    /// The catalogue as the module browser reads it: "+:Group", then "Name\rUniqueId" entries, then
    /// "-". Without all, the structure kinds (container, group, junction) are left out.
    /// </summary>
    public List<string> ExportModules(bool all)
    {
        var result = new List<string>();
        foreach (var group in catalogue.Where(t => all || t.Kind == ModuleKind.Module).GroupBy(t => t.Group))
        {
            result.Add("+:" + group.Key);
            result.AddRange(group.Select(t => t.Name + "\r" + t.Id));
            result.Add("-");
        }
        return result;
    }

    public void PopulateInsertMenu(MenuItem menu)
    {
        menu.Items.Clear();
        foreach (var group in catalogue.GroupBy(t => t.Group))
        {
            var groupItem = new MenuItem { Header = group.Key };
            foreach (var type in group)
            {
                var item = new MenuItem { Header = type.Name };
                string id = type.Id;
                item.Click += (s, e) => InsertModule(ActiveFrame(), id, new Point(-1, -1), 1.0, 1.0);
                groupItem.Items.Add(item);
            }
            menu.Items.Add(groupItem);
        }
    }
    #endregion

    #region Model helpers
    IEnumerable<CugViewModel> AllModules(ContainerViewModel container = null)
    {
        foreach (var m in (container ?? root).Children)
        {
            yield return m;
            if (m is ContainerViewModel c)
                foreach (var inner in AllModules(c))
                    yield return inner;
        }
    }

    CugViewModel FindModule(int handle)
    {
        return AllModules().FirstOrDefault(m => m.Handle() == handle);
    }

    internal IEnumerable<LineViewModel> LinesAt(CugViewModel module, int plug)
    {
        return lines.Where(l => (l.from == module && l.fromPlug == plug) || (l.to == module && l.toPlug == plug));
    }

    /// <summary>
    /// True when the module is in the set or inside a container of the set.
    /// </summary>
    static bool Within(ICollection<CugViewModel> set, CugViewModel m)
    {
        for (; m != null; m = m.parent)
            if (set.Contains(m))
                return true;
        return false;
    }

    CugViewModel NewModule(ModuleType type, ContainerViewModel parent)
    {
        var m = MakeModule(type, nextHandle++, parent);
        int index = AllModules().SelectMany(x => x.Parameters).Select(p => p.VstParameterIndex).DefaultIfEmpty(-1).Max();
        foreach (var p in m.Parameters)
            p.SetIndex(++index);
        return m;
    }

    /// <summary>
    /// A module of the type, a container where the type is one.
    /// </summary>
    CugViewModel MakeModule(ModuleType type, int handle, ContainerViewModel parent)
    {
        var m = type.Kind == ModuleKind.Container ? new ContainerViewModel(this, type, handle) : new CugViewModel(this, type, handle);
        m.parent = parent;
        return m;
    }

    static double Snap(double v)
    {
        return Math.Round(v / 12) * 12;
    }

    /// <summary>
    /// Records a change for undo and marks the document modified.
    /// </summary>
    internal void Changed(string what)
    {
        undo.Push(Tuple.Create(snapshot, what));
        redo.Clear();
        snapshot = SaveDocument().ToString();
        SetModified(true);
        UpdateUndoMenus();
    }

    void UpdateUndoMenus()
    {
        mainWindow.UpdateUndoMenus(undo.Count > 0, redo.Count > 0,
            undo.Count > 0 ? "Undo " + undo.Peek().Item2 : "Undo", redo.Count > 0 ? "Redo " + redo.Peek().Item2 : "Redo");
    }
    #endregion

    #region Views
    View FindView(IntPtr frameOrView)
    {
        return views.FirstOrDefault(v => !v.frame.IsDisposed && (v.frame.Handle == frameOrView || v.view.Handle == frameOrView));
    }

    IntPtr ActiveFrame()
    {
        var v = FindView(activeFrame) ?? views.LastOrDefault();
        return v == null ? IntPtr.Zero : v.frame.Handle;
    }

    public void ActivateFrameWindow(IntPtr frameOrView)
    {
        var v = FindView(frameOrView);
        if (v == null)
            return;
        v.frame.BringToFront();
        activeFrame = v.frame.Handle;
    }

    /// <summary>
    /// Opens a frame showing the container, or brings its frame to the front when it is open.
    /// </summary>
    internal void OpenView(ContainerViewModel container)
    {
        var open = views.FirstOrDefault(v => v.container == container);
        if (open != null)
        {
            mainWindow.ViewToFront(container.Handle(), 0);
            activeFrame = open.frame.Handle;
            return;
        }

        var frame = new Form { TopLevel = false, Text = container.Name, AutoScroll = true, Tag = container };
        var record = new View { container = container, frame = frame, view = new Panel() };
        frame.Controls.Add(record.view);
        frame.Disposed += (s, e) => views.Remove(record);
        views.Add(record);

        int offset = 24 * ((views.Count - 1) % 8);
        mainWindow.AddView(frame.Handle, offset, offset, offset + 480, offset + 640);
        HwndSource source = null;
        record.canvas = mainWindow.CreateDragCanvas(container, record.view.Handle, frame.Handle, ref source);
        foreach (var m in container.Children)
            AddElement(record, m);
        foreach (var l in lines.Where(l => l.from.parent == container))
            DrawLine(l);
        activeFrame = frame.Handle;

        if (windowLimit)
            mainWindow.closeExcessWindows();
    }

    void AddElement(View v, CugViewModel m)
    {
        FrameworkElement element;
        switch (m.type.Kind)
        {
            case ModuleKind.Group:
                element = mainWindow.CreateStructureGroup(m);
                Canvas.SetZIndex(element, -1); // behind modules, lines and junctions
                break;
            case ModuleKind.Junction:
                element = mainWindow.CreateJunction(m);
                break;
            default:
                var module = mainWindow.CreateModule(m);
                for (int i = 0; i < m.Plugs_.Count; i++)
                    module.Children.Add(mainWindow.CreatePlug(m.Plugs_[i], m.Handle(), i));
                if (m.type.HasWidget)
                {
                    var widget = new ModuleWidget(m);
                    unsafe
                    {
                        widget.BuildWidget(null, null);
                    }
                    module.Children.Add(widget);
                }
                element = module;
                break;
        }
        v.canvas.Children.Add(element);
        v.elements[m] = element;
    }

    void AddToViews(CugViewModel m)
    {
        foreach (var v in views.Where(v => v.container == m.parent))
            AddElement(v, m);
    }

    /// <summary>
    /// The line protocol: the start plug, the end plug, then the line itself.
    /// </summary>
    static void DrawLine(LineViewModel l)
    {
        l.from.RaiseDocOb(DocObToGuiEvent.plugHighlightOn, l.fromPlug);
        l.to.RaiseDocOb(DocObToGuiEvent.plugDisplayAs2, l.toPlug);
        l.to.RaiseDocOb(DocObToGuiEvent.completeLine, 0, l);
    }

    /// <summary>
    /// Takes a module off every view; the views of a container and of what it holds are closed.
    /// </summary>
    void CloseElement(CugViewModel m)
    {
        m.Selected = false;
        m.RaiseClose();
        foreach (var v in views.ToList())
        {
            v.elements.Remove(m);
            if (v.container == m)
                v.frame.Dispose();
        }
        if (m is ContainerViewModel c)
            foreach (var inner in c.Children)
                CloseElement(inner);
    }

    void RebuildViews()
    {
        mainWindow.CloseAllViews();
        views.Clear();
        mainWindow.ShowProperties(null);
        OpenView(root);
    }
    #endregion

    #region Selection
    internal void Select(CugViewModel m, bool extend)
    {
        if (!extend)
            foreach (var other in AllModules().Where(x => x != m && x.Selected))
                other.Selected = false;
        m.Selected = !extend || !m.Selected;
        if (m.Selected)
            m.RaiseDocOb(DocObToGuiEvent.showAdorners);
        ShowSelection();
    }

    internal void ClearSelection()
    {
        foreach (var m in AllModules().Where(x => x.Selected))
            m.Selected = false;
        ShowSelection();
    }

    void ShowSelection()
    {
        var selected = AllModules().Where(x => x.Selected).Take(2).ToList();
        mainWindow.ShowProperties(selected.Count == 1 ? selected[0] : null);
    }

    void Reveal(CugViewModel m)
    {
        OpenView(m.parent);
        Select(m, false);
        var v = views.FirstOrDefault(x => x.container == m.parent);
        if (v != null && v.elements.TryGetValue(m, out var element))
            mainWindow.ActivateFrame(element);
    }
    #endregion

    #region Editing
    public void InsertModule(IntPtr view, string id, Point pt, double dpiX, double dpiY)
    {
        var v = FindView(view);
        var type = catalogue.FirstOrDefault(t => t.Id == id);
        if (v == null || type == null)
            return;

        var m = NewModule(type, v.container);
        if (pt.X < 0 && pt.Y < 0)
        {
            // A free spot: down the left side, then the next column.
            pt = new Point(24, 24);
            while (v.container.Children.Any(c => Math.Abs(c.Left - pt.X) < 60 && Math.Abs(c.Top - pt.Y) < 60))
                pt = pt.Y > 1000 ? new Point(pt.X + 120, 24) : new Point(pt.X, pt.Y + 72);
        }
        else
        {
            pt = new Point(pt.X / dpiX, pt.Y / dpiY);
        }
        m.Left = snap ? Snap(pt.X) : pt.X;
        m.Top = snap ? Snap(pt.Y) : pt.Y;
        v.container.Children.Add(m);
        AddElement(v, m);
        Select(m, false);
        Changed("Insert " + type.Name);
    }

    internal void Delete(List<CugViewModel> modules, string what)
    {
        if (modules.Count == 0)
            return;
        foreach (var l in lines.Where(l => Within(modules, l.from) || Within(modules, l.to)).ToList())
            RemoveLine(l);
        foreach (var m in modules)
        {
            m.parent.Children.Remove(m);
            CloseElement(m);
        }
        ShowSelection();
        Changed(what);
    }

    internal void RemoveLine(LineViewModel l)
    {
        lines.Remove(l);
        l.RaiseClose();
    }

    internal void Connect(int handle1, int plug1, int handle2, int plug2)
    {
        var a = FindModule(handle1);
        var b = FindModule(handle2);
        if (a == null || b == null || a == b)
            return;
        bool aJunction = a.type.Kind == ModuleKind.Junction, bJunction = b.type.Kind == ModuleKind.Junction;
        bool aIn = a.Plugs_[plug1].isInput(), bIn = b.Plugs_[plug2].isInput();
        // A junction takes the direction that the other end needs.
        bool aIsStart = aJunction ? (bJunction || bIn) : !aIn;
        bool bIsEnd = bJunction ? (aJunction || !aIn) : bIn;
        if (aIsStart != bIsEnd)
            return;
        if (!aIsStart)
        {
            var t = a; a = b; b = t;
            int p = plug1; plug1 = plug2; plug2 = p;
        }
        if (!b.Plugs_[plug2].canAcceptConnection() || lines.Any(l => l.from == a && l.fromPlug == plug1 && l.to == b && l.toPlug == plug2))
            return;

        var line = new LineViewModel(this, a, plug1, b, plug2);
        lines.Add(line);
        DrawLine(line);
        Changed("Connect");
    }

    internal void ShuffleParameters(int from, int step)
    {
        foreach (var p in AllModules().SelectMany(m => m.Parameters).Where(p => p.VstParameterIndex >= from))
            p.SetIndex(p.VstParameterIndex + step);
        Changed("Shuffle Parameters");
    }

    List<CugViewModel> SelectionIn(IntPtr frame, out View v)
    {
        v = FindView(frame);
        return v == null ? new List<CugViewModel>() : v.container.Children.Where(m => m.Selected).ToList();
    }

    public void EditUndo(IntPtr frame)
    {
        Step(undo, redo);
    }

    public void EditRedo(IntPtr frame)
    {
        Step(redo, undo);
    }

    /// <summary>
    /// Goes back to the state on top of one stack, keeping the present one on the other.
    /// </summary>
    void Step(Stack<Tuple<string, string>> from, Stack<Tuple<string, string>> to)
    {
        if (from.Count == 0)
            return;
        var step = from.Pop();
        to.Push(Tuple.Create(snapshot, step.Item2));
        Restore(step.Item1);
    }

    void Restore(string state)
    {
        snapshot = state;
        LoadDocument(XElement.Parse(state));
        SetModified(true);
        RebuildViews();
        RaisePresets();
        UpdateUndoMenus();
    }

    public void EditCopy(IntPtr frame)
    {
        var selected = SelectionIn(frame, out View v);
        if (selected.Count == 0)
            return;
        var clip = new XElement("Clipboard", selected.Select(SaveModule));
        clip.Add(lines.Where(l => Within(selected, l.from) && Within(selected, l.to)).Select(SaveLine));
        Clipboard.SetText(clip.ToString());
    }

    public void EditCut(IntPtr frame)
    {
        EditCopy(frame);
        Delete(SelectionIn(frame, out View v), "Cut");
    }

    public void EditDelete(IntPtr frame)
    {
        Delete(SelectionIn(frame, out View v), "Delete");
    }

    /// <summary>
    /// Adds copies of what the clipboard holds, with new handles, offset and selected.
    /// </summary>
    public void EditPaste(IntPtr frame)
    {
        var v = FindView(frame);
        XElement clip;
        try
        {
            clip = XElement.Parse(Clipboard.GetText());
        }
        catch (System.Xml.XmlException)
        {
            return;
        }
        if (v == null || clip.Name != "Clipboard")
            return;

        ClearSelection();
        var handles = new Dictionary<int, CugViewModel>();
        foreach (var e in clip.Elements("Module"))
        {
            var m = LoadModule(e, v.container, handles, true);
            if (m == null)
                continue;
            m.Left += 24;
            m.Top += 24;
            v.container.Children.Add(m);
            AddElement(v, m);
            m.Selected = true;
            m.RaiseDocOb(DocObToGuiEvent.showAdorners);
        }
        LoadLines(clip, handles);
        ShowSelection();
        Changed("Paste");
    }

    public void EditSelectAll(IntPtr frame)
    {
        var v = FindView(frame);
        if (v == null)
            return;
        foreach (var m in v.container.Children)
        {
            m.Selected = true;
            m.RaiseDocOb(DocObToGuiEvent.showAdorners);
        }
        ShowSelection();
    }

    public void EditToFront(IntPtr frame)
    {
        var selected = SelectionIn(frame, out View v);
        foreach (var m in selected)
        {
            v.container.Children.Remove(m);
            v.container.Children.Add(m);
            m.RaiseDocOb(DocObToGuiEvent.moveToTop);
        }
        if (selected.Count > 0)
            Changed("To Front");
    }

    public void EditToBack(IntPtr frame)
    {
        var selected = SelectionIn(frame, out View v);
        selected.Reverse();
        foreach (var m in selected)
        {
            v.container.Children.Remove(m);
            v.container.Children.Insert(0, m);
            m.RaiseDocOb(DocObToGuiEvent.moveToBack);
        }
        if (selected.Count > 0)
            Changed("To Back");
    }

    /// <summary>
    /// Moves the selection into a new container; lines that cross its edge are dropped.
    /// </summary>
    public void EditContain(IntPtr frame)
    {
        var selected = SelectionIn(frame, out View v);
        if (selected.Count == 0)
            return;

        var container = (ContainerViewModel)NewModule(catalogue.First(t => t.Kind == ModuleKind.Container), v.container);
        container.Left = selected.Min(m => m.Left);
        container.Top = selected.Min(m => m.Top);
        int dropped = 0;
        foreach (var l in lines.ToList())
        {
            bool fromInside = Within(selected, l.from), toInside = Within(selected, l.to);
            if (fromInside != toInside)
            {
                RemoveLine(l);
                dropped++;
            }
            else if (fromInside)
            {
                l.RaiseClose(); // still in the document, now drawn in the container's view
            }
        }
        foreach (var m in selected)
        {
            v.container.Children.Remove(m);
            CloseElement(m);
            m.parent = container;
            container.Children.Add(m);
        }
        v.container.Children.Add(container);
        AddElement(v, container);
        Select(container, false);
        Message(selected.Count + " module(s) moved into a new container; " + dropped + " line(s) crossing its edge removed.");
        Changed("Contain");
    }
    #endregion

    #region Find and replace
    /// <summary>
    /// Modules, in handle order, whose name or type id contains the text, ignoring case.
    /// </summary>
    List<CugViewModel> Matches(string text)
    {
        text = text ?? "";
        return AllModules().Where(m => m.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
            || m.type.Id.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(m => m.Handle()).ToList();
    }

    public int FindNextModule(int handle, string text)
    {
        return FindMatch(handle, text, true);
    }

    public int FindPrevModule(int handle, string text)
    {
        return FindMatch(handle, text, false);
    }

    /// <summary>
    /// Selects and shows the next (or previous) match after the handle, wrapping round; returns its
    /// handle, or the given handle when nothing matches.
    /// </summary>
    int FindMatch(int handle, string text, bool next)
    {
        var matches = Matches(text);
        if (!next)
            matches.Reverse();
        var found = matches.FirstOrDefault(m => next ? m.Handle() > handle : m.Handle() < handle) ?? matches.FirstOrDefault();
        if (found == null)
            return handle;
        Reveal(found);
        return found.Handle();
    }

    /// <summary>
    /// Swaps the module for another type at the same place, keeping the lines whose plug index and
    /// direction still exist.
    /// </summary>
    public void ReplaceModule(int handle, string id)
    {
        var old = FindModule(handle);
        var type = catalogue.FirstOrDefault(t => t.Id == id);
        if (old == null || type == null)
            return;

        var m = NewModule(type, old.parent);
        m.Left = old.Left;
        m.Top = old.Top;
        var kept = new List<LineViewModel>();
        var replaced = new List<CugViewModel> { old };
        foreach (var l in lines.Where(l => Within(replaced, l.from) || Within(replaced, l.to)).ToList())
        {
            RemoveLine(l);
            if (l.from != old && l.to != old)
                continue; // inside a replaced container
            bool atStart = l.from == old;
            int plug = atStart ? l.fromPlug : l.toPlug;
            if (plug < m.Plugs_.Count && m.Plugs_[plug].isInput() == old.Plugs_[plug].isInput())
                kept.Add(atStart ? new LineViewModel(this, m, plug, l.to, l.toPlug) : new LineViewModel(this, l.from, l.fromPlug, m, plug));
        }
        old.parent.Children[old.parent.Children.IndexOf(old)] = m;
        CloseElement(old);
        AddToViews(m);
        foreach (var l in kept)
        {
            lines.Add(l);
            DrawLine(l);
        }
        Select(m, false);
        Changed("Replace " + old.Name);
    }
    #endregion
}
