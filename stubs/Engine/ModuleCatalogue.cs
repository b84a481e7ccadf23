// Stand-in for the native engine's module database: a small fixed table of module types in place of
// the plugin modules that the real engine scans from disk.
using System.Collections.Generic;

namespace SynthEditCli
{
    /// <summary>
    /// Datatypes of plugs and parameters. Every value has a colour in LineBrushConverter.plugColors.
    /// </summary>
    public enum E_DATATYPE
    {
        DR_ENUM = 0, DR_TEXT, DR_MIDI, DR_FLOAT, DR_BOOL, DR_AUDIO, DR_DOUBLE, DR_ENUM_U, DR_INT, DR_INT64, DR_BLOB
    }

    internal enum ModuleKind { Module, Container, Group, Junction }

    internal class PlugInfo
    {
        public string Name, Default = "", FileExtension, EnumItems;
        public bool Input, UiPlug, Spare, Renameable;
        public E_DATATYPE Datatype;
    }

    internal class ParamInfo
    {
        public string Name, Value = "", EnumItems;
        public E_DATATYPE Datatype;
    }

    internal class ModuleType
    {
        public string Id, Name, Group;
        public ModuleKind Kind;
        public bool HasWidget;
        public List<PlugInfo> Plugs = new List<PlugInfo>();
        public List<ParamInfo> Parameters = new List<ParamInfo>();

        ModuleType In(string name, E_DATATYPE dt, string def = "") { Plugs.Add(new PlugInfo { Name = name, Input = true, Datatype = dt, Default = def }); return this; }
        ModuleType Out(string name, E_DATATYPE dt) { Plugs.Add(new PlugInfo { Name = name, Datatype = dt }); return this; }
        ModuleType Last(System.Action<PlugInfo> set) { set(Plugs[Plugs.Count - 1]); return this; }
        ModuleType Widget() { HasWidget = true; return this; }
        ModuleType Param(string name, E_DATATYPE dt, string value, string items = null) { Parameters.Add(new ParamInfo { Name = name, Datatype = dt, Value = value, EnumItems = items }); return this; }

        static ModuleType Make(string group, string name, ModuleKind kind = ModuleKind.Module)
        {
            return new ModuleType { Id = "SE " + name, Name = name, Group = group, Kind = kind };
        }

        /// <summary>
        /// Builds the table anew; RescanModules calls it to reload the catalogue.
        /// </summary>
        public static List<ModuleType> Load()
        {
            const E_DATATYPE ENUM = E_DATATYPE.DR_ENUM, TEXT = E_DATATYPE.DR_TEXT, MIDI = E_DATATYPE.DR_MIDI, FLOAT = E_DATATYPE.DR_FLOAT,
                BOOL = E_DATATYPE.DR_BOOL, AUDIO = E_DATATYPE.DR_AUDIO, DOUBLE = E_DATATYPE.DR_DOUBLE, INT = E_DATATYPE.DR_INT, BLOB = E_DATATYPE.DR_BLOB;
            return new List<ModuleType>
            {
                Make("Oscillators", "Oscillator").In("Pitch", FLOAT, "5").In("Waveform", ENUM, "0").Last(p => p.EnumItems = "Sine,Saw,Square,Triangle")
                    .In("Sync", AUDIO).Out("Audio Out", AUDIO)
                    .Param("Pitch", FLOAT, "5").Param("Waveform", INT, "0", "Sine,Saw,Square,Triangle").Param("Octave", INT, "0"),
                Make("Oscillators", "Wave Player").In("Filename", TEXT, "sample.wav").Last(p => p.FileExtension = "wav").In("Gate", BOOL, "0")
                    .Out("Left", AUDIO).Out("Right", AUDIO)
                    .Param("Loop", BOOL, "0").Param("Sample Data", BLOB, "").Param("Comment", TEXT, ""),
                Make("Filters", "Filter").In("Signal", AUDIO).In("Cutoff", DOUBLE, "5").In("Resonance", FLOAT, "0")
                    .In("Mode", ENUM, "0").Last(p => p.EnumItems = "Low Pass,High Pass,Band Pass").Out("Signal", AUDIO)
                    .Param("Cutoff", DOUBLE, "5").Param("Mode", INT, "0", "Low Pass,High Pass,Band Pass"),
                Make("Controls", "Slider").In("Value", FLOAT, "5").Last(p => p.UiPlug = true).In("Title", TEXT, "Slider").Last(p => p.UiPlug = true)
                    .Out("Signal", FLOAT).Param("Value", FLOAT, "5").Widget(),
                Make("Controls", "Knob").In("Value", FLOAT, "5").Last(p => p.UiPlug = true).Out("Signal", FLOAT).Param("Value", FLOAT, "5"),
                Make("Controls", "Text Entry").In("Text", TEXT, "").Last(p => p.UiPlug = true).Param("Text", TEXT, ""),
                Make("Controls", "Comment").Param("Text", TEXT, "Comment"),
                Make("Mixing", "Mixer").In("Input 1", AUDIO).Last(p => p.Renameable = true).In("Spare", AUDIO).Last(p => p.Spare = true)
                    .In("Mute", BOOL, "0").In("Channels", INT, "2").Out("Output", AUDIO).Param("Gain", FLOAT, "8"),
                Make("MIDI", "MIDI to CV").In("MIDI In", MIDI).Out("Pitch", FLOAT).Out("Gate", BOOL).Out("Velocity", INT)
                    .Param("Channel", INT, "0", "All,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16"),
                Make("Input-Output", "Sound Out").In("Left", AUDIO).In("Right", AUDIO).Param("Volume", FLOAT, "10"),
                Make("Structure", "Container", ModuleKind.Container).In("Spare", AUDIO).Last(p => p.Spare = true).Out("Spare", AUDIO).Last(p => p.Spare = true),
                Make("Structure", "Group", ModuleKind.Group),
                Make("Structure", "Junction", ModuleKind.Junction).In("Node", AUDIO),
            };
        }
    }
}
