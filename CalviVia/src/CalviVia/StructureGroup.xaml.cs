/*
 * Shows a model's group as a control on a canvas. Its position and size are bound both ways to the
 * model, and its selection is bound one way from the model. A left-button press adds a resizing
 * adorner unless Shift or Control is held. The Selected change callback removes that adorner when
 * selection turns false. The model's close event detaches the control by clearing its bindings and
 * removing it from its parent canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace CalviVia {
    public partial class StructureGroup : UserControl, Elsavex.Controls.MyCanvasControl {
        /// <summary>
        /// Selected mirrors the model's flag and does not affect rendering. Its change callback is
        /// what removes the resizing adorner.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool),
            typeof(StructureGroup),
            new FrameworkPropertyMetadata(false) { AffectsRender = false, PropertyChangedCallback = new PropertyChangedCallback(OnSelectedPropertyChanged) });

        public StructureGroup(CugViewModel model) {
            // The model is also the DataContext because the resizing adorner reads the model from
            // it when it is built.
            this.DataContext = model;

            model.DoCloseEvent += model_DoCloseEvent;

            var binding = new System.Windows.Data.Binding("Left") {
                Source = model,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            // Left and Top are two-way, so a change made to these attached properties on the
            // control is written back to the model.
            SetBinding(System.Windows.Controls.Canvas.LeftProperty, binding);

            binding = new System.Windows.Data.Binding("Top") {
                Source = model,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            SetBinding(System.Windows.Controls.Canvas.TopProperty, binding);

            binding = new System.Windows.Data.Binding("Selected") {
                Source = model,
                Mode = System.Windows.Data.BindingMode.OneWay
            };
            SetBinding(SelectedProperty, binding);

            binding = new System.Windows.Data.Binding("Width") {
                Source = model,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            // Width and Height are two-way, so sizes set on this control, as the resizing adorner
            // does, reach the model.
            SetBinding(WidthProperty, binding);

            binding = new System.Windows.Data.Binding("Height") {
                Source = model,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            SetBinding(HeightProperty, binding);

            InitializeComponent();
        }

        private void model_DoCloseEvent(object sender, EventArgs e) {
            Close();
        }

        public void Close() {
            // Bindings are cleared first so the detached control no longer updates the model or is
            // updated by it.
            BindingOperations.ClearAllBindings(this);
            if (Parent != null)
                (Parent as Canvas).Children.Remove(this);
        }

        /// <summary>
        /// The preview handler runs before child elements see the press, so a press anywhere inside
        /// the group offers the adorner.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnPreviewMouseLeftButtonDown(e);
            ShowAdorner();
        }

        /// <summary>
        /// A press with Shift or Control held adds nothing. Otherwise a ResizingAdorner is added
        /// only when the layer holds none for this control, so repeated presses don't stack
        /// adorners.
        /// </summary>
        public void ShowAdorner() {
            // We only want the adorner for clicking
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == 0 &&
            (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == 0) {
                // Get the adorner layer for this visual.
                var layer = AdornerLayer.GetAdornerLayer(this);

                // Check to see if this is already adorned.
                if (layer.GetAdorners(this) == null) {
                    // Add our resizer.
                    layer.Add(new ResizingAdorner(this));
                }
            }
        }

        private static void OnSelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var me = (StructureGroup)obj;

            // Only deselection acts here. Becoming selected adds no adorner, because adorners come
            // from ShowAdorner.
            if (!me.Selected) {
                // Get the adorner layer for this visual.
                var layer = AdornerLayer.GetAdornerLayer(me);

                // GetAdorners gives null when the control has none. Only the first adorner is
                // removed, which matches ShowAdorner adding at most one.
                Adorner[] adorners = layer.GetAdorners(me);
                if (adorners != null) {
                    Adorner foundAdorner = adorners[0];
                    layer.Remove(foundAdorner);
                }
            }
        }

        public bool Selected {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }
    }
}
