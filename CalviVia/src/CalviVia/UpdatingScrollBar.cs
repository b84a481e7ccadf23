/*
 * Scroll bars that raise a Scroll event, with EndScroll and the new Value, on every Value change,
 * including changes made in code.
 */
using System.Windows.Forms;
using System;

namespace CalviVia
{
    class UpdatingHScrollBar : HScrollBar
    {
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, Value));
        }
    }

    class UpdatingVScrollBar : VScrollBar
    {
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, Value));
        }
    }
}
