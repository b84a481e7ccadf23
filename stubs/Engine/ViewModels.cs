// Stand-in for the native engine's document objects: plain in-memory view models (modules, plugs,
// parameters, lines) that raise the events and property changes that the program's views expect.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SynthEditCli;
using SynthEdit.Win;

namespace SynthEdit.Win
{
    /// <summary>
    /// Actions sent to a module's view with DoDocObEvent; the hint carries a plug index.
    /// </summary>
    public enum DocObToGuiEvent
    {
        plugHighlightOn, plugDisplayAs2, plugHighlightOff, completeLine, moveToTop, moveToBack, showAdorners
    }
}

public class MessageBoxEventArgs : EventArgs
{
    public string text;
    public int flags;

    public MessageBoxEventArgs(string text, int flags)
    {
        this.text = text;
        this.flags = flags;
    }
}

public class ModuleEventArgs : EventArgs
{
    public int handle;
    public string moduleId;

    public ModuleEventArgs(int handle, string moduleId)
    {
        this.handle = handle;
        this.moduleId = moduleId;
    }
}

public class DocObEventArgs : EventArgs
{
    public int action_;
    public IntPtr hint_;
    public object obj_;
}

public class folderInfo
{
    public string description;
    public string extention;
    public string current_folder;
}

public class DocObViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// The junction's names for the DocObToGuiEvent actions, with the same values.
    /// </summary>
    public enum tag_action
    {
        eventSetPlug1 = DocObToGuiEvent.plugHighlightOn,
        eventSetPlug2 = DocObToGuiEvent.plugDisplayAs2,
        eventCompleteLine = DocObToGuiEvent.completeLine,
        evenSendToFront = DocObToGuiEvent.moveToTop,
        evenSendToBack = DocObToGuiEvent.moveToBack,
        eventShowAdorner = DocObToGuiEvent.showAdorners
    }

    public event EventHandler DoCloseEvent;
    public event EventHandler DoDocObEvent;
    public event PropertyChangedEventHandler PropertyChanged;

    internal ApplicationViewModel app;

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    internal void RaiseClose()
    {
        DoCloseEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void RaiseDocOb(DocObToGuiEvent action, int hint = 0, object obj = null)
    {
        DoDocObEvent?.Invoke(this, new DocObEventArgs { action_ = (int)action, hint_ = new IntPtr(hint), obj_ = obj });
    }
}

public class CugViewModel : DocObViewModel
{
    internal ModuleType type;
    internal ContainerViewModel parent;
    int handle;
    double left, top, width, height;
    bool selected, muted, locked;
    string name;

    public ObservableCollection<PlugViewModel> Plugs_ { get; } = new ObservableCollection<PlugViewModel>();
    public ObservableCollection<ParameterViewModel> Parameters { get; } = new ObservableCollection<ParameterViewModel>();

    internal CugViewModel(ApplicationViewModel app, ModuleType type, int handle)
    {
        this.app = app;
        this.type = type;
        this.handle = handle;
        name = type.Name;
        foreach (var p in type.Plugs)
            Plugs_.Add(new PlugViewModel(this, p, Plugs_.Count));
        foreach (var p in type.Parameters)
            Parameters.Add(new ParameterViewModel(this, p));
    }

    public double Left { get { return left; } set { left = value; OnPropertyChanged("Left"); } }
    public double Top { get { return top; } set { top = value; OnPropertyChanged("Top"); } }
    public double Width { get { return width; } set { width = value; OnPropertyChanged("Width"); } }
    public double Height { get { return height; } set { height = value; OnPropertyChanged("Height"); } }
    public bool Selected { get { return selected; } internal set { selected = value; OnPropertyChanged("Selected"); } }
    public bool Muted { get { return muted; } internal set { muted = value; OnPropertyChanged("Muted"); } }
    public bool Locked { get { return locked; } internal set { locked = value; OnPropertyChanged("Locked"); } }
    public string Name { get { return name; } internal set { name = value; OnPropertyChanged("Name"); } }
    public string TypeName { get { return type.Name; } }

    public int Handle()
    {
        return handle;
    }

    public bool isContainer()
    {
        return type.Kind == ModuleKind.Container;
    }

    public void DoDelete(object sender, RoutedEventArgs e)
    {
        app.Delete(new List<CugViewModel> { this }, "Delete " + Name);
    }

    public void ToggleMute()
    {
        Muted = !Muted;
        app.Changed(Muted ? "Mute" : "Unmute");
    }

    public void ToggleLocked()
    {
        Locked = !Locked;
        app.Changed(Locked ? "Lock" : "Unlock");
    }

    /// <summary>
    /// Numbers this module's parameters from first, in the order the details dialog shows them
    /// (by index, then name).
    /// </summary>
    public void IndexParameters(int first)
    {
        foreach (var p in Parameters.OrderBy(p => p.VstParameterIndex).ThenBy(p => p.Name).ToList())
            p.SetIndex(first++);
        app.Changed("Assign Parameter Indexes");
    }

    /// <summary>
    /// Called by the resizing adorner when a resize has ended: one undo step.
    /// </summary>
    public void ResizeEnded()
    {
        app.Changed("Resize");
    }

    public void ShuffleParametersDown(int from)
    {
        app.ShuffleParameters(from, 1);
    }

    public void ShuffleParametersUp(int from)
    {
        app.ShuffleParameters(from, -1);
    }

    /// <summary>
    /// Selects this object from the canvas; extend adds it to (or takes it from) the selection.
    /// </summary>
    public void Select(bool extend)
    {
        app.Select(this, extend);
    }

    /// <summary>
    /// Opens the view of a container, or brings it to the front when it is open.
    /// </summary>
    public void OpenView()
    {
        if (this is ContainerViewModel c)
            app.OpenView(c);
    }

    /// <summary>
    /// Fills the module's context menu: Replace... asks the program to open its replace dialog.
    /// </summary>
    public void PopulateContextMenu(ContextMenu menu)
    {
        var replace = new MenuItem { Header = "Replace..." };
        replace.Click += (s, e) => app.RaiseReplaceModule(new ModuleEventArgs(handle, type.Id));
        menu.Items.Add(replace);
    }
}

public class ContainerViewModel : CugViewModel
{
    /// <summary>
    /// The modules, groups and junctions inside, back to front.
    /// </summary>
    public List<CugViewModel> Children { get; } = new List<CugViewModel>();

    internal ContainerViewModel(ApplicationViewModel app, ModuleType type, int handle) : base(app, type, handle)
    {
    }

    /// <summary>
    /// The extent of the children, from the origin to the furthest right and bottom edge.
    /// </summary>
    public Size GetBounds()
    {
        double w = 0, h = 0;
        foreach (var c in Children)
        {
            w = Math.Max(w, c.Left + Math.Max(c.Width, 100));
            h = Math.Max(h, c.Top + Math.Max(c.Height, 60));
        }
        return new Size(w, h);
    }

    public void ClearSelection()
    {
        app.ClearSelection();
    }

    /// <summary>
    /// Called by the canvas when a drag or nudge of the selection has ended.
    /// </summary>
    public void MoveEnded()
    {
        app.Changed("Move");
    }

    /// <summary>
    /// Connects a plug of one module to a plug of another; the output end becomes the line's start.
    /// </summary>
    public void Connect(int moduleHandle1, int plugIdx1, int moduleHandle2, int plugIdx2)
    {
        app.Connect(moduleHandle1, plugIdx1, moduleHandle2, plugIdx2);
    }
}

public class LineViewModel : DocObViewModel
{
    internal CugViewModel from, to;
    internal int fromPlug, toPlug;

    internal LineViewModel(ApplicationViewModel app, CugViewModel from, int fromPlug, CugViewModel to, int toPlug)
    {
        this.app = app;
        this.from = from;
        this.fromPlug = fromPlug;
        this.to = to;
        this.toPlug = toPlug;
    }

    /// <summary>
    /// The datatype of the output end, or of the other end when that one is a junction.
    /// </summary>
    public int Datatype()
    {
        var end = from.type.Kind == ModuleKind.Junction ? to.Plugs_[toPlug] : from.Plugs_[fromPlug];
        return end.Datatype();
    }

    public void DoDelete()
    {
        app.RemoveLine(this);
        app.Changed("Delete Line");
    }
}

namespace SynthEditCli
{
    public class PlugViewModel : INotifyPropertyChanged
    {
        internal readonly CugViewModel owner;
        internal readonly PlugInfo info;
        internal readonly int index;
        string name, value;

        public event PropertyChangedEventHandler PropertyChanged;

        internal PlugViewModel(CugViewModel owner, PlugInfo info, int index)
        {
            this.owner = owner;
            this.info = info;
            this.index = index;
            name = info.Name;
            value = info.Default;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (!isRenameable() || value == name)
                    return;
                SetName(value);
                owner.app.Changed("Rename Plug");
            }
        }

        public string ToolTip
        {
            get { return info.Name + (isInput() ? " input (" : " output (") + info.Datatype + ")"; }
        }

        public bool isFilename { get { return info.FileExtension != null; } }

        public string FileExtension { get { return info.FileExtension ?? ""; } }

        public string[] EnumItems { get { return info.EnumItems?.Split(','); } }

        public string DefaultValue
        {
            get { return value; }
            set
            {
                if (value == this.value)
                    return;
                SetValue(value);
                owner.app.Changed("Edit " + name);
            }
        }

        internal void SetName(string newName)
        {
            name = newName;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
        }

        internal void SetValue(string newValue)
        {
            value = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DefaultValue"));
        }

        public bool isInput() { return info.Input; }
        public int Datatype() { return (int)info.Datatype; }
        public bool isSpare() { return info.Spare; }
        public bool isUiPlug() { return info.UiPlug; }
        public bool isRenameable() { return info.Renameable; }

        /// <summary>
        /// An input takes one line; outputs and junctions take any number.
        /// </summary>
        public bool canAcceptConnection()
        {
            return !isInput() || owner.type.Kind == ModuleKind.Junction || !owner.app.LinesAt(owner, index).Any();
        }

        /// <summary>
        /// Emphasizes the lines at the far end of every line on this plug.
        /// </summary>
        public void highlightOutsideLines()
        {
            foreach (var l in owner.app.LinesAt(owner, index))
            {
                if (l.from == owner && l.fromPlug == index)
                    l.to.RaiseDocOb(DocObToGuiEvent.plugHighlightOff, l.toPlug);
                else
                    l.from.RaiseDocOb(DocObToGuiEvent.plugHighlightOff, l.fromPlug);
            }
        }

        public bool CanSetDefault() { return isInput() && !isSpare(); }
        public bool ShowOnPropertyPane() { return !isSpare(); }
    }

    public class ParameterViewModel : INotifyPropertyChanged
    {
        internal readonly CugViewModel owner;
        internal readonly ParamInfo info;
        int vstIndex = -1, hostCommand;
        string value;

        public event PropertyChangedEventHandler PropertyChanged;

        internal ParameterViewModel(CugViewModel owner, ParamInfo info)
        {
            this.owner = owner;
            this.info = info;
            value = info.Value;
        }

        void Notify(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public string Name { get { return info.Name; } }

        public int VstParameterIndex
        {
            get { return vstIndex; }
            set { SetIndex(value); owner.app.Changed("Parameter Index"); }
        }

        internal void SetIndex(int index)
        {
            vstIndex = index;
            Notify("VstParameterIndex");
        }

        /// <summary>
        /// A parameter shows on the properties pane unless a plug of the same name shows it.
        /// </summary>
        public bool isVisibleInPropertiesPane { get { return !owner.Plugs_.Any(p => p.Name == Name); } }

        public int HostCommand
        {
            get { return hostCommand; }
            set { SetHostCommand(value); owner.app.Changed("MIDI Learn " + Name); }
        }

        internal void SetHostCommand(int command)
        {
            hostCommand = command;
            Notify("HostCommand");
            Notify("MidiLearnMenu");
        }

        public string Value
        {
            get { return value; }
            set
            {
                if (value == this.value)
                    return;
                SetValue(value);
                owner.app.Changed("Edit " + Name);
            }
        }

        internal void SetValue(string newValue)
        {
            value = newValue;
            Notify("Value");
        }

        public string[] EnumItems { get { return info.EnumItems?.Split(','); } }

        /// <summary>
        /// The MIDI-learn menu: the host command this parameter follows, the current one checked.
        /// </summary>
        public List<EnumValue> MidiLearnMenu
        {
            get
            {
                var items = new List<EnumValue>
                {
                    new EnumValue(0, "None", this), new EnumValue(1, "Learn", this),
                    new EnumValue(2, "Pitch Bend", this), new EnumValue(3, "Channel Pressure", this)
                };
                foreach (var cc in new[] { 1, 7, 10, 11, 64 })
                    items.Add(new EnumValue(100 + cc, "CC " + cc, this));
                return items;
            }
        }

        public int Datatype() { return (int)info.Datatype; }
        public bool isEnumType() { return info.EnumItems != null; }
    }

    /// <summary>
    /// One item of a parameter's MIDI-learn menu.
    /// </summary>
    public class EnumValue
    {
        public int Id { get; }
        public string Text { get; }
        public object MenuOwner { get; }
        public bool IsChecked { get { return (MenuOwner as ParameterViewModel).HostCommand == Id; } }

        public EnumValue(int id, string text, ParameterViewModel owner)
        {
            Id = id;
            Text = text;
            MenuOwner = owner;
        }
    }
}
