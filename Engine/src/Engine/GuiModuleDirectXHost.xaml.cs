/*
 * A WPF Image subclass with a context-menu hook that adds no items.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Engine
{
    public class GuiModuleDirectXHost : System.Windows.Controls.Image
    {
        /// <summary>
        /// Neither argument is read; cursorLocation accepts any boxed value type.
        /// </summary>
        public void PopulateMenu(ContextMenu menu, ValueType cursorLocation)
        {

        }
    }
}
