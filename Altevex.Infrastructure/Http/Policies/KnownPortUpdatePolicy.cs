/*
 * A Polly policy that runs the wrapped action and passes its result through unchanged. When the
 * action throws an exception that matches the builder's handled-exception predicates, it refreshes
 * the local server address and then rethrows the same exception. Exceptions that do not match are
 * rethrown with no refresh.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Polly;

namespace Altevex.Infrastructure.Http.Policies
{
    public class KnownPortUpdatePolicy<TResult> : AsyncPolicy<TResult>
    {
        private readonly ILocalServerAddressProvider _addressProvider;

        /// <summary>
        /// The builder carries the Handle&lt;...&gt; predicates that ExceptionPredicates checks in
        /// the catch block.
        /// </summary>
        public KnownPortUpdatePolicy(
            PolicyBuilder<TResult>       builder,
            ILocalServerAddressProvider addressProvider
        ) : base(builder) => 
            _addressProvider = addressProvider;

        protected override async Task<TResult> ImplementationAsync(
            Func<Context, CancellationToken, Task<TResult>> action,
            Context                                         context,
            CancellationToken                               cancellationToken,
            bool                                            continueOnCapturedContext
        )
        {
            try
            {
                var result = await ExecuteAction(
                    action,
                    context,
                    continueOnCapturedContext,
                    cancellationToken
                );

                // check if the policy also should handle the result coming back
                ResultPredicates.AnyMatch(result);
                return result;
            }
            catch (Exception e)
            {

                // No predicate matched, so the exception is not one this policy handles.
                if (ExceptionPredicates.FirstMatchOrDefault(e) is null)
                    throw;

                // The refresh is awaited, so it has finished before the failure reaches the
                // caller.
                await _addressProvider.RefreshServerAddress();
                // A bare throw keeps the original exception and stack trace.
                throw;
            }
        }

        private static async Task<TResult> ExecuteAction(Func<Context, CancellationToken, Task<TResult>> action, Context context, bool continueOnCapturedContext, CancellationToken cancellationToken)
        {
            return await action.Invoke(context, cancellationToken).ConfigureAwait(continueOnCapturedContext);
        }
    }
}
