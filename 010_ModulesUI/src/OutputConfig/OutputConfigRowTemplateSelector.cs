/*
 * Chooses the data template for an output configuration row by its kind. The shared Empty row is a
 * separator; after that an output index, a case display index, a streaming index and the
 * return-options flag are checked in that order. A missing or unknown template falls back to the
 * standard row template.
 */
using System.Windows.Controls;
using System.Windows;
namespace Modules.UI.OutputConfig
{   
    public class OutputConfigRowTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var row = item as OutputConfigRow;
            if (element == null||row==null)
                return null;

            string templateKey = null;

            // A row can have several indices set; the first match in this order decides, so
            // OutputIndex takes priority.
            if (row == OutputConfigRow.Empty)
                templateKey = "SeparatorTemplate";
            else if (row.OutputIndex is int)
                templateKey = "OutputConfigRowTemplate";
            else if (row.CaseDisplayIndex is int)
                templateKey = "CaseDisplayTemplate";
            else if (row.StreamingIndex is int)
                templateKey = "StreamingTemplate";
            else if (row.IsReturnOptions)
                templateKey = "ReturnOptionsTemplate";
            // The lookup searches the container's resource scope. If nothing is found, including
            // for rows of no listed kind, the standard template is used.
            var dataTemplate = templateKey == null ? null : element.TryFindResource(templateKey) as DataTemplate;
            if (dataTemplate == null)
                dataTemplate = element.TryFindResource("OutputConfigRowTemplate") as DataTemplate;
            return dataTemplate;
        }
    }
}
