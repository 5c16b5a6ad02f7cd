// Stand-in for Ninject, which no registry serves. Not the real Ninject.
using System.Reflection;
using Ninject.Syntax;

namespace Ninject.Selection.Heuristics
{
    /// <summary>
    /// Picks the constructor a kernel uses: among the public constructors whose parameters can
    /// all be resolved, the one with the most parameters wins.
    /// </summary>
    public class StandardConstructorScorer
    {
        /// <summary>
        /// The number of parameters, or -1 when a parameter cannot be resolved.
        /// </summary>
        public int Score(IResolutionRoot root, ConstructorInfo constructor)
        {
            var parameters = constructor.GetParameters();
            foreach (var p in parameters)
            {
                if (p.ParameterType.IsValueType || p.ParameterType == typeof(string) || !root.CanResolve(p.ParameterType, null))
                {
                    return -1;
                }
            }
            return parameters.Length;
        }
    }
}
