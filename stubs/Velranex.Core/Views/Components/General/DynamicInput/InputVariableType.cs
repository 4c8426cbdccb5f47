// Stand-in for the host platform (Velranex.Core): the kinds of value a DynamicInput edits.
namespace Velranex.Core.Views.Components.General.DynamicInput;

public enum InputVariableType
{
    String,
    Boolean
}
