// Stand-in for a native module widget: a small WPF slider that shows and sets the module's first UI
// plug, in place of the graphics that native modules draw.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SynthEditCli
{
    public class ModuleWidget : Slider, ILegacyGuiModule
    {
        readonly CugViewModel module;

        public ModuleWidget(CugViewModel module)
        {
            this.module = module;
            Minimum = 0;
            Maximum = 10;
            MinWidth = 40;
        }

        PlugViewModel ValuePlug
        {
            get { return module.Plugs_.FirstOrDefault(p => p.isUiPlug()); }
        }

        /// <summary>
        /// Shown while the module has a UI plug to show.
        /// </summary>
        public bool IsVisable()
        {
            return ValuePlug != null;
        }

        public unsafe bool BuildWidget(ITopView* topView, std.at* new_objects)
        {
            var plug = ValuePlug;
            if (plug == null)
                return false;
            SetBinding(ValueProperty, new Binding("DefaultValue") { Source = plug, Mode = BindingMode.TwoWay, Delay = 300 });
            return true;
        }

        /// <summary>
        /// 96 by 24 device pixels.
        /// </summary>
        public Size GetDefaultSize(double dpiX, double dpiY)
        {
            return new Size(96 / dpiX, 24 / dpiY);
        }

        public void CalcResizeability(ref bool retCanResizeX, ref bool retCanResizeY)
        {
            retCanResizeX = true;
            retCanResizeY = false;
        }

        public void OnLegacyChildResized()
        {
            (Parent as UIElement)?.InvalidateMeasure();
        }
    }
}
