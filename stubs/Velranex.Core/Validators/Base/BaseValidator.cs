// Stand-in for the host platform (Velranex.Core): the base of the FluentValidation validators
// that MudForm runs.
using FluentValidation;

namespace Velranex.Core.Validators.Base;

public abstract class BaseValidator<T> : AbstractValidator<T>
{
    /// <summary>
    /// Validates the one property named, on the model MudForm hands in.
    /// </summary>
    public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
    {
        var result = await ValidateAsync(ValidationContext<T>.CreateWithOptions((T)model, x => x.IncludeProperties(propertyName)));
        return result.Errors.Select(e => e.ErrorMessage);
    };
}
