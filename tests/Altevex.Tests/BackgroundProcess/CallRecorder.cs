using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// An object of interface T that records each call it gets and answers it with the given
    /// function, so a rule of the project's own classes is seen in the calls it makes.
    /// </summary>
    public class CallRecorder<T> : DispatchProxy where T : class
    {
        private Func<MethodInfo, object[], object> _answer;

        public List<(string Method, object[] Args)> Calls { get; } = new List<(string Method, object[] Args)>();

        public static (T Object, CallRecorder<T> Recorder) Create(Func<MethodInfo, object[], object> answer)
        {
            var proxy = Create<T, CallRecorder<T>>();
            var recorder = (CallRecorder<T>)(object)proxy;
            recorder._answer = answer;
            return (proxy, recorder);
        }

        /// <summary>
        /// The calls of that name, each as its arguments joined by spaces (enums as numbers, byte
        /// arrays as hex, double arrays joined by commas).
        /// </summary>
        public IEnumerable<string> CallsTo(string method) =>
            Calls.Where(c => c.Method == method).Select(c => string.Join(" ", c.Args.Select(Argument)));

        /// <summary>Every call in order, as its method name and then its arguments as CallsTo gives them.</summary>
        public IEnumerable<string> CallLines() =>
            Calls.Select(c => string.Join(" ", new[] { c.Method }.Concat(c.Args.Select(Argument))));

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            return _answer(targetMethod, args);
        }

        private static string Argument(object a) =>
            a is Enum ? Convert.ToInt64(a).ToString() : a is byte[] bytes ? BitConverter.ToString(bytes) : a is double[] values ? string.Join(",", values) : a?.ToString();
    }
}
