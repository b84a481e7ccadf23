/*
 * Chooses WPF data templates for plug and parameter rows and supplies filter predicates for those
 * lists. Each selector checks the view model's datatype and flags, then fetches a named template
 * by FindResource from the container, so the resources must be reachable from there. Items are
 * cast with as and then used directly, so each selector needs the matching view-model type.
 */
using System.Windows.Controls;
using System.Windows;
using Elsavex.Controls;
using SynthEditCli;

namespace CalviVia
{
    public class PlugTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A plug that cannot take a default gets the read-only template whatever its datatype;
        /// otherwise enum, text and bool plugs get their own editors.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            PlugViewModel vm = item as PlugViewModel;
            FrameworkElement element = container as FrameworkElement;

            if (!vm.CanSetDefault())
            {
                return element.FindResource("templateDefaultReadOnly") as DataTemplate;
            }

            // Datatypes other than enum, text and bool fall through to the plain default template.
            if (vm.Datatype() == (int)E_DATATYPE.DR_ENUM)
            {
                return element.FindResource("templateDefaultEnum") as DataTemplate;
            }
            else if (vm.Datatype() == (int)E_DATATYPE.DR_TEXT)
            {
                // Among text plugs, only those flagged as filenames get the filename
                // template.
                if (vm.isFilename)
                    return element.FindResource("templateDefaultFilename") as DataTemplate;
                else
                    return element.FindResource("templateDefault") as DataTemplate;
            }
            else if (vm.Datatype() == (int)E_DATATYPE.DR_BOOL)
            {
                return element.FindResource("templateDefaultBool") as DataTemplate;
            }

            return element.FindResource("templateDefault") as DataTemplate;
        }
    }


    public class PlugNameTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            PlugViewModel vm = item as PlugViewModel;
            FrameworkElement element = container as FrameworkElement;

            // Renameable plugs get an editable name template; all others get a plain one.
            if (vm.isRenameable())
            {
                return element.FindResource("templateNameEdittable") as DataTemplate;
            }

            return element.FindResource("templateName") as DataTemplate;
        }
    }

    class PropertiesPaneHelper
    {
        /// <summary>
        /// The signatures fit Predicate&lt;object&gt;, as used by a collection view's Filter. This
        /// one uses a direct cast, so an item that is not a plug throws InvalidCastException.
        /// </summary>
        public static bool FilterPropertyPlugs(object obj)
        {
            PlugViewModel vm = (PlugViewModel)obj;
            return vm.ShowOnPropertyPane();
        }

        public static bool FilterParameters(object obj)
        {
            ParameterViewModel p = obj as ParameterViewModel;
            return p.isVisibleInPropertiesPane;
        }

        /// <summary>
        /// Accepts every item, so the details list is not filtered.
        /// </summary>
        public static bool FilterParameterDetails(object obj)
        {
            return true;
        }

    }

    public class ParameterTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Bool, text and blob parameters each get a dedicated template, and any other datatype
        /// falls back to the generic parameter template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ParameterViewModel vm = item as ParameterViewModel;
            FrameworkElement element = container as FrameworkElement;

            // Int splits further: enum-typed parameters get the enum template, the rest the
            // integer template.
            if (vm.Datatype() == (int)E_DATATYPE.DR_INT)
            {
                if (vm.isEnumType()) return element.FindResource("templateParameterEnum") as DataTemplate;
                return element.FindResource("templateParameterInt") as DataTemplate;
            }
            else if (vm.Datatype() == (int)E_DATATYPE.DR_BOOL)
            {
                return element.FindResource("templateParameterBool") as DataTemplate;
            }
            else if (vm.Datatype() == (int)E_DATATYPE.DR_TEXT)
            {
                return element.FindResource("templateParameterString") as DataTemplate;
            }
            else if (vm.Datatype() == (int)E_DATATYPE.DR_BLOB)
            {
                return element.FindResource("templateParameterBlob") as DataTemplate;
            }
            return element.FindResource("templateParameter") as DataTemplate;
        }
    }
}
