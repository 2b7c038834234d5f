using System;
using System.Threading.Tasks;

namespace Altevex.Tests
{
    /// <summary>Waiting for what the code under test does in the background.</summary>
    public static class Poll
    {
        /// <summary>Asks until the answer is accepted or ten seconds have passed.</summary>
        public static async Task<T> Eventually<T>(Func<Task<T>> ask, Func<T, bool> accept)
        {
            var answer = await ask();
            for (var waited = 0; !accept(answer) && waited < 10000; waited += 100)
            {
                await Task.Delay(100);
                answer = await ask();
            }
            return answer;
        }
    }
}
