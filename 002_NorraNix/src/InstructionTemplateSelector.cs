using System.Windows;
using System.Windows.Controls;

using static NorraNix.TestFramework;

namespace NorraNix
{
  /// <summary>
  /// Picks for an instruction the template its DataTemplateName names ("Instruction_X_Template",
  /// in the application's resources).
  /// </summary>
  public class InstructionTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      Instruction instruction = item as Instruction;
      FrameworkElement element = container as FrameworkElement;
      if (instruction == null || element == null)
        return base.SelectTemplate(item, container);
      return element.TryFindResource(instruction.DataTemplateName) as DataTemplate;
    }
  }
}
