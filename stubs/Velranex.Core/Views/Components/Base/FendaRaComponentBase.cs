// Stand-in for the host platform (Velranex.Core): the base of the platform's components.
using Microsoft.AspNetCore.Components;

namespace Velranex.Core.Views.Components.Base;

public class FendaRaComponentBase : ComponentBase
{
}
