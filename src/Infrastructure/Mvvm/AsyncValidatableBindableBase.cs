using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace commerce.Infrastructure.Mvvm
{
    /// <inheritdoc />
    public abstract class AsyncValidatableBindableBase<TPropertyHelper, TError>
        : ValidatableBindableBase<TPropertyHelper, TError>, INotifyDataErrorInfo
        where TPropertyHelper : IAsyncPropertyHelper
    {
        /// <summary>
        /// Gets the errors determined by the view model from the existing property values.
        /// </summary>
        /// <param name="propertyName">The name of the property to get errors for.</param>
        /// <returns>The <see cref="IEnumerable{T}" /> of error objects.</returns>
        protected abstract Task<IEnumerable<TError>> GetErrorsAsync(string propertyName);

        /// <inheritdoc />
        protected AsyncValidatableBindableBase(bool isNotifyOnInvalidate = true) : base(isNotifyOnInvalidate)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<TError> GetErrors(string propertyName)
        {
            // Errors for a property come from GetErrorsAsync, keyed by propertyName.
            return Errors.AsyncGet(GetErrorsAsync, propertyName);
        }
    }
}
